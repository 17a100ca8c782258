/*
 * Ordering filters for queries of categories, items or persons. Each concrete class returns the
 * query with an OrderBy applied, so it becomes the primary sort and any earlier ordering is
 * replaced. Item orderings also have an overload for ItemEx that sorts by the wrapped Item's
 * columns, so both query shapes order alike. Creation and modification orderings take their
 * direction from a serialized Orientation set in the constructor.
 */
using System.Linq;
using System.Runtime.Serialization;
using Renvetec.Common;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public abstract class OrderByFilter<T> : Filter<T>
	{
		/// <summary>
		/// Returns a new query with the ordering applied rather than changing the one passed in.
		/// </summary>
		public abstract IQueryable<T> GetOrderedQueryable(IQueryable<T> query);
	}

	[DataContract]
	public abstract class OrderByFilterCategory : OrderByFilter<Category>
	{
	}

	[DataContract]
	public class OrderByCategoryPosition : OrderByFilterCategory
	{
		public override IQueryable<Category> GetOrderedQueryable(IQueryable<Category> query)
		{
			return query.OrderBy(g => g.Position);
		}
	}

	[DataContract]
	public abstract class OrderByFilterGroupe : OrderByFilter<Item>
	{
		/// <summary>
		/// Together with the inherited Item overload, this makes each concrete subclass implement
		/// both shapes. The shown subclasses use the same keys in each.
		/// </summary>
		public abstract IQueryable<ItemEx> GetOrderedQueryable(IQueryable<ItemEx> query);
	}

	[DataContract]
	public class OrderByGroupeTitle : OrderByFilterGroupe
	{
		public override IQueryable<Item> GetOrderedQueryable(IQueryable<Item> query)
		{
			// Sorts first by the integer form of the title, then by the title without diacritics
			// to break ties.
			return query.OrderBy(g => g.TitleInInteger).ThenBy(g => g.TitleWithoutDiacritics);
		}

		public override IQueryable<ItemEx> GetOrderedQueryable(IQueryable<ItemEx> query)
		{

			return query.OrderBy(g => g.Item.TitleInInteger).ThenBy(g => g.Item.TitleWithoutDiacritics);
		}
	}

	[DataContract]
	public class OrderByGroupeCreation : OrderByFilterGroupe
	{
		public OrderByGroupeCreation(Orientation orientation)
		{
			this.Orientation = orientation;
		}

		[DataMember]
		public Orientation Orientation;

		public override IQueryable<Item> GetOrderedQueryable(IQueryable<Item> query)
		{
			// Any Orientation other than Ascending yields descending order.
			return Orientation == Orientation.Ascending ? query.OrderBy(g => g.Creation) : query.OrderByDescending(g => g.Creation);
		}
		public override IQueryable<ItemEx> GetOrderedQueryable(IQueryable<ItemEx> query)
		{
			return Orientation == Orientation.Ascending ? query.OrderBy(g => g.Item.Creation) : query.OrderByDescending(g => g.Item.Creation);
		}
	}

	[DataContract]
	public class OrderByGroupeModification : OrderByFilterGroupe
	{
		public OrderByGroupeModification(Orientation orientation)
		{
			this.Orientation = orientation;
		}

		[DataMember]
		public Orientation Orientation;

		public override IQueryable<Item> GetOrderedQueryable(IQueryable<Item> query)
		{
			return Orientation == Orientation.Ascending ? query.OrderBy(g => g.Modification) : query.OrderByDescending(g => g.Modification);
		}
		public override IQueryable<ItemEx> GetOrderedQueryable(IQueryable<ItemEx> query)
		{
			return Orientation == Orientation.Ascending ? query.OrderBy(g => g.Item.Modification) : query.OrderByDescending(g => g.Item.Modification);
		}
	}


	[DataContract]
	public abstract class OrderByFilterPerson : OrderByFilter<Person>
	{
	}

	[DataContract]
	public class OrderByPersonName : OrderByFilterPerson
	{
		public override IQueryable<Person> GetOrderedQueryable(IQueryable<Person> query)
		{
			return query.OrderBy(g => g.Name);
		}
	}

}
