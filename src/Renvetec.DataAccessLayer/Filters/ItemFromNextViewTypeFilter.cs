/*
 * Selects next-view items whose Type is one of the ItemTypes given to the constructor, and matches
 * nothing when no type was given.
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
    public class ItemFromNextViewTypeFilter : WhereFilter<ItemFromNextView>
    {
        /// <summary>
        /// Readonly, so the list is only filled in place by the constructor, never replaced.
        /// </summary>
        [DataMember]
        public readonly System.Collections.Generic.List<ItemType> ItemTypes = new System.Collections.Generic.List<ItemType>();

        public ItemFromNextViewTypeFilter(params ItemType[] mediaTypes)
        {
            // Guards against an explicit null array passed to the params argument. A call with no
            // arguments leaves the list empty.
            if (mediaTypes != null && mediaTypes.Length > 0)
            {
                ItemTypes.AddRange(mediaTypes);
            }
        }

        public override Expression<Func<ItemFromNextView, bool>> GetExpression(Entities entities, IQueryable<ItemFromNextView> source)
        {
            // An empty list gives a predicate that is always false, so the filter does not fall
            // back to keeping every row.
            if (ItemTypes.Count == 0)
            {
                return g => false;
            }
            return g => ItemTypes.Contains(g.Type);
        }
    }
}
