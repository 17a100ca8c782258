/*
 * Restricts an item query to the one item whose Id equals a stored Guid, by checking that item
 * against the supplied source query.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
    #region ItemIdFilter

    public class ItemIdFilter : WhereFilterItem
    {
        #region Properties

        public Guid ItemId { get; set; }

        #endregion

        #region Constructors

        public ItemIdFilter(Guid itemId)
        {
            ItemId = itemId;
        }
        #endregion

        #region Methods

        public override Expression<Func<Item, bool>> GetExpression(Entities entities, IQueryable<Item> source)
        {
            // A candidate g passes only if source holds a row with g's Id that also equals ItemId,
            // so an ItemId missing from source matches nothing.
            return g => source.Where(item => item.Id == g.Id && item.Id == ItemId)
                .Select(item => 1).Any(); // We list only items source with the selected item
        }
        #endregion
    }
    #endregion
}
