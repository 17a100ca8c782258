using System;
using System.Linq;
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

		/// <summary>
		/// The item is in the category, or one of its children (videos of a group, episodes of a TV show) is
		/// </summary>
		public override Expression<Func<Item, bool>> GetExpression(Entities entities, System.Linq.IQueryable<Item> source)
		{
			// Follows one link level only: a category on a grandchild does not make the
			// grandparent match.
			return g => entities.ItemsCategories.Any(ic => ic.CategoryId == CategoryId
				&& (ic.ItemId == g.Id || entities.Links.Any(link => link.ParentId == g.Id && link.ChildId == ic.ItemId)));
		}
	}
}
