/*
 * Holds a serialized row-count limit for a query. LimitFilterItem only fixes the element type to
 * Item.
 */
using System.Runtime.Serialization;
using Renvetec.Common;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public abstract class LimitFilter<T> : Filter<T>
	{
		[DataMember]
		public int Limit { get; set; }
	}

	[DataContract]
	public class LimitFilterItem : LimitFilter<Item>
	{
	}
}
