/*
 * Supplies a where-filter for items that keeps only those whose DeleteFromNext value is at or
 * before their LastSeen value.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
    #region IsDeleteFromNext

    [DataContract]
    public class IsDeleteFromNext : WhereFilterItem
    {
        public override Expression<Func<Item, bool>> GetExpression(Entities entities,IQueryable<Item> source) => g => g.DeleteFromNext <= g.LastSeen;
    }

    #endregion
}
