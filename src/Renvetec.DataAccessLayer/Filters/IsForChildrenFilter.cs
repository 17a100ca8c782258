/*
 * Keeps an item when it is itself allowed for children. A CustomGroup item is also kept when a
 * Links row has the group as parent and the linked child item is allowed for children.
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
    public class IsForChildrenFilter : WhereFilterItem
    {
        public override Expression<Func<Item, bool>> GetExpression(Entities entities, IQueryable<Item> source)
        {
            // Groups of other types never pass through the link check, so they depend on their own
            // flag alone.
            return g =>
                g.IsAllowedForChildren
                || g.Type == ItemType.CustomGroup && (from link in entities.Links
                                                where g.Id == link.ParentId
                                                from item in entities.Items
                                                where link.ChildId == item.Id && item.IsAllowedForChildren
                                                select item).Any();
        }
    }
}
