/*
 * Builds a filter predicate that keeps items on which the given person holds a role.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public class WithPerson : WhereFilterItem
	{
		private readonly Guid _personId;

		public WithPerson(Guid personId)
		{
			_personId = personId;
		}
        public override Expression<Func<Item, bool>> GetExpression(Entities entities, IQueryable<Item> source)
		{
			// Each candidate g is looked up again in source by Id, joined to Roles on ItemId, and
			// kept when _personId appears among those roles' PersonIds.
			return g => source.Where(item => item.Id == g.Id).Join(entities.Roles, item => item.Id, role => role.ItemId, (item, role) => role.PersonId).Contains(_personId);
		}
	}
}
