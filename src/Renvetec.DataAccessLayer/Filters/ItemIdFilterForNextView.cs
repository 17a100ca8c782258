/*
 * Keeps the next-view row whose Id equals ItemId.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
    public class ItemIdFilterForNextView : WhereFilter<ItemFromNextView>
    {
        public ItemIdFilterForNextView(Guid itemId)
        {
            ItemId = itemId;
        }

        public Guid ItemId { get; set; }

        public override Expression<Func<ItemFromNextView, bool>> GetExpression(Entities entities, IQueryable<ItemFromNextView> source)
        {
            // The subquery requires g.Id to equal ItemId and also that a row with that Id exists
            // in source. A Guid absent from source therefore matches nothing.
            return g => (from item in source where item.Id == g.Id && item.Id == ItemId select 1).Any();
        }
    }
}
