/*
 * Parental-control where-filters for next-view rows and for items. When the flag is off, both
 * filters pass every row. When it is on, they keep only rows allowed for children. The item filter
 * also lets a custom group through if any linked child item is allowed, using the Links and Items
 * sets of the entities context.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
    #region Parental filter for next view

    [DataContract]
    public class ParentalFilterForNextView : WhereFilter<ItemFromNextView>
    {
        /// <summary>
        /// The flag is read when GetExpression builds the expression, so changing it later does not
        /// alter an expression that was already returned.
        /// </summary>
        public bool IsParentalControlActive; 

        #region Methods

        public override Expression<Func<ItemFromNextView, bool>> GetExpression(Entities entities, IQueryable<ItemFromNextView> source)
        {
            if (this.IsParentalControlActive)
            {
                return g => g.IsAllowedForChildren;
            }
            return g => true;
        }

        #endregion
    }

    #endregion

    #region Parental filter

    [DataContract]
    public class ParentalFilter : WhereFilterItem
    {
        public bool IsParentalControlActive;

        #region Methods

        public override Expression<Func<Item, bool>> GetExpression(Entities entities, IQueryable<Item> source)
        {
            if (this.IsParentalControlActive)
            {
                // A custom group passes even when it is not allowed itself, as long as some link
                // with the group as parent points to an allowed item. For example, a group with
                // one allowed child and one blocked child is kept.
                return g => g.IsAllowedForChildren || (g.Type == Renvetec.Models.Common.ItemType.CustomGroup && (from link in entities.Links
                                                                            where g.Id == link.ParentId
                                                                            from item in entities.Items
                                                                            where link.ChildId == item.Id && item.IsAllowedForChildren
                                                                            select item).Any());
            }

            return g => true;
        }

        #endregion
    }
    #endregion
}
