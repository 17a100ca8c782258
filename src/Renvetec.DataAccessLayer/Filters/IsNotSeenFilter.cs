/*
 * Keeps only items whose SeenState is Unseen or Ongoing, so every other state is excluded. The
 * entities and source arguments go unused.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Filters
{
    [DataContract]
    public class IsNotSeenFilter : WhereFilterItem
    {
        public override Expression<Func<Item, bool>> GetExpression(Entities entities, IQueryable<Item> source)
        {
            return g => g.SeenState == SeenState.Unseen || g.SeenState == SeenState.Ongoing;
        }
    }
}
