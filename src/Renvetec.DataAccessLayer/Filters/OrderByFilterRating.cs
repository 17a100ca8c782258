/*
 * Two ordering filters for Item and ItemEx queries: one sorts ItemEx rows by rating, and the other
 * shuffles both kinds of query.
 */
using System;
using System.Linq;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Filters
{
    #region OrderByRating
    using System.Runtime.Serialization;

    [DataContract]
    public class OrderByFilterRating : OrderByFilterGroupe
    {
        /// <summary>
        /// Item queries are returned unchanged, and only the ItemEx overload applies the rating
        /// order.
        /// </summary>
        public override IQueryable<Item> GetOrderedQueryable(IQueryable<Item> query)
        {
            return query;
        }
        public override IQueryable<ItemEx> GetOrderedQueryable(IQueryable<ItemEx> query)
        {
            // Highest Rating100 comes first, read through each row's Video.
            return query.OrderByDescending(g => g.Video.Rating100);
        }
    }

    #endregion

    #region OrderBy Random

    [DataContract]
    public class OrderByFilterRandom : OrderByFilterGroupe
    {
        public override IQueryable<Item> GetOrderedQueryable(IQueryable<Item> query)
        {
            // A new Guid for each row serves as a random sort key, so the order can change from
            // one run to the next.
            return query.OrderBy(g => Guid.NewGuid());
        }
        public override IQueryable<ItemEx> GetOrderedQueryable(IQueryable<ItemEx> query)
        {
            return query.OrderBy(g => Guid.NewGuid());
        }
    }
    #endregion
}
