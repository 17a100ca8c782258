/*
 * Filters items by type against a serializable list of accepted ItemType values that the
 * constructor fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Filters
{
    [DataContract]
    public class ItemTypeFilter : WhereFilter<Item>
    {
        #region Fields 

        [DataMember]
        public readonly List<ItemType> ItemTypes = new List<ItemType>();

        #endregion

        #region Constructor

        /// <summary>
        /// A null or empty argument leaves the list empty, and duplicate types are kept as given.
        /// </summary>
        public ItemTypeFilter(params ItemType[] mediaTypes)
        {
            if (mediaTypes != null && mediaTypes.Length > 0)
            {
                ItemTypes.AddRange(mediaTypes);
            }
        }
        #endregion

        #region Methods

        public override Expression<Func<Item, bool>> GetExpression(Entities entities,IQueryable<Item> source)
        {
            // An empty list matches no item rather than every item, so a filter built with no
            // types returns nothing.
            if (ItemTypes.Count == 0)
            {
                return g => false;
            }
            // The lambda reads the field through this, so types added after this call still count
            // when the expression runs.
            return g => ItemTypes.Contains(g.Type);
        }

        #endregion
    }
}
