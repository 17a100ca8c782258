/*
 * Defines filters that each build a predicate expression over Item from the Entities context and
 * the queried source, for use in an item query. The child filter follows Links from an item, as
 * the child, to its parents under chosen link types. The category and group filters test whether
 * related rows exist in ItemsCategories or Links, and the enabled filter checks a flag.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.Serialization;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Filters
{
    [DataContract]
    public class IsChildOfFilter : WhereFilterItem
    {
        #region Field

        private readonly string _id;

        #endregion

        #region Properties

        public Guid MyChildId { get; set; }

        /// <summary>
        /// Link types a link must have to count. If none are passed to the constructor, no link
        /// matches and the filter is false for every item.
        /// </summary>
        [DataMember]
        public readonly List<LinkType> LinkType = new List<LinkType>();

        #endregion

        #region Constructor

        public IsChildOfFilter(string id, params LinkType[] linkWanted)
        {
            _id = id;
            LinkType.AddRange(linkWanted);
        }

        #endregion

        #region Methods

        #region Public

        public override System.Linq.Expressions.Expression<Func<Item, bool>> GetExpression(Entities entities, IQueryable<Item> source)
        {
            // Narrows source to g's row, joins each link that names it as ChildId, keeps the
            // allowed types and tests whether any kept link's ParentId equals MyChildId. An item
            // absent from source yields false.
            return g => source.Where(item => item.Id == g.Id)
                            .Join(entities.Links, item => item.Id, link => link.ChildId, (item, link) => new {item, link})
                            .Where(pair => LinkType.Contains(pair.link.Type))
                            .Select(pair => pair.link.ParentId)
                            .Contains(MyChildId);
        }

        #endregion

        #endregion
    }

    [DataContract]
    public class IsEnabledFilter : WhereFilterItem
    {
        public override System.Linq.Expressions.Expression<Func<Item, bool>> GetExpression(Entities entities, IQueryable<Item> source)
        {
            return g => g.IsDisabled == false;
        }
    }

    [DataContract]
    public class IsInCategoryFilter : WhereFilterItem
    {
        public IsInCategoryFilter(Guid id)
        {
            CategoryId = id;
        }

        [DataMember]
        public Guid CategoryId { get; set; }

        public override System.Linq.Expressions.Expression<Func<Item, bool>> GetExpression(
            Entities entities,
            IQueryable<Item> source)
        {
            // True when at least one ItemsCategories row pairs g with CategoryId.
            return g => entities.ItemsCategories
                                .Where(itemCategory => itemCategory.ItemId == g.Id && itemCategory.CategoryId == CategoryId)
                                .Select(itemCategory => 1).Any();
        }
    }

    [DataContract]
    public class IsInGroupFilter : WhereFilterItem
    {
        public IsInGroupFilter(bool isInGroup)
        {
            IsInGroup = isInGroup;
        }

        [DataMember]
        public bool IsInGroup { get; set; }

        public override System.Linq.Expressions.Expression<Func<Item, bool>> GetExpression(
            Entities entities,
            IQueryable<Item> source)
        {
            // Compares whether a GroupToItem link with g as child exists against IsInGroup, so
            // false selects items that have no such link.
            return g => entities.Links.Where(link => link.ChildId == g.Id && link.Type == Renvetec.Models.Common.LinkType.GroupToItem).Select(link => 1).Take(1).Any() == IsInGroup;
        }
    }
}
