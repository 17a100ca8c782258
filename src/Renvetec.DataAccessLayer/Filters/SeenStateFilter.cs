/*
 * Keeps items whose seen state is in a given set, and keeps every item when the set is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public class SeenStateFilter : WhereFilterItem
	{
		[DataMember]
		public readonly List<SeenState> SeenStates = new List<SeenState>();

		public SeenStateFilter(params SeenState[] viewStates)
		{
			SeenStates.AddRange(viewStates);
		}

        public override Expression<Func<Item, bool>> GetExpression(Entities entities, System.Linq.IQueryable<Item> source)
        {
            // Without this guard, Contains on an empty list would match nothing, so building the
            // filter with no arguments would hide every item.
            if (SeenStates.Count == 0)
                return g => true;

            return g => SeenStates.Contains(g.SeenState);
		}
	}
}
