using System;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using Renvetec.Common;
using Renvetec.Common.Database;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public class IsVideoInCategoryFilter : WhereFilterItem
	{
		#region Constructor, Properties & Fields

		public IsVideoInCategoryFilter(Guid id)
		{
			CategoryId = id;
		}

		[DataMember]
		public Guid CategoryId { get; set; }

		#endregion
	}
}
