/*
 * Builds what the client must redraw after items change. GetButtonRefreshActionsForMenus loads the
 * ordered item ids of each active menu once. Then, for each distinct changed item, it builds the
 * button and one RefreshAction per menu that gives membership and index. CreateButtonToRefresh
 * adds to, or replaces in, a list built that way the action saying a button left one menu.
 * GetItemFilters decides which menus can be measured at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;

namespace Renvetec.BusinessLayer
{
    /// <summary>
    /// What the client must redraw after a change: the new state of each changed button and, in each menu
    /// it shows, whether the button is still in it and at which position
    /// </summary>
    public static class RefreshHelper
    {
        /// <summary>
        /// A null itemIds gives an empty array. A null menu list gives buttons with empty action
        /// arrays. The menu queries run once up front, then each item is queried alone.
        /// </summary>
        public static ButtonRefresh[] GetButtonRefreshActionsForMenus(Repository repository, Guid[] itemIds, Guid[] currentActiveMenus)
        {
            var buttons = new List<ButtonRefresh>();
            if (itemIds == null)
                return buttons.ToArray();

            // The ids shown by each menu, in their order (null: a menu without item filters)
            var menus = (currentActiveMenus ?? new Guid[0])
                .Select(menuId => new { menuId, filters = GetItemFilters(repository, menuId) })
                .Select(menu => new
                {
                    menu.menuId,
                    ids = menu.filters == null ? null : repository.MenuRepository.Queryable(menu.filters, repository.Entities.Items, QueryableCallType.Classic)
                        .Select(k => k.Id)
                        .ToList()
                })
                .ToArray();

            // Distinct makes a repeated id produce a single ButtonRefresh.
            foreach (var itemId in itemIds.Distinct())
            {
                var itemEx = repository.MenuRepository
                    .Queryable(new Filter<Item>[0], repository.Entities.Items.Where(k => k.Id == itemId), QueryableCallType.Classic)
                    .FirstOrDefault();
                // An item the query does not return still gets a bare button holding only its Id,
                // so the client receives an entry for it.
                var button = itemEx != null ? MenuRequestHandler.InitButtonFromItemEx(itemEx) : new Renvetec.Api.Common.Button { Id = itemId };

                var actions = new List<RefreshAction>();
                foreach (var menu in menus)
                {
                    // The position is the index in the menu's ordered id list. It is -1 when the
                    // id is absent, when the menu has no item filters, or when the item was not
                    // found. Example: ids [A, B, C] and item C give 2 with IsInThisMenu true.
                    var position = menu.ids != null && itemEx != null ? menu.ids.IndexOf(itemId) : -1;
                    actions.Add(new RefreshAction { TargetMenuId = menu.menuId, IsInThisMenu = position >= 0, PositionInMenu = position });
                }

                buttons.Add(new ButtonRefresh { Button = button, ActionsToPerform = actions.ToArray() });
            }

            return buttons.ToArray();
        }

        /// <summary>
        /// The button of a removed item leaves the menu
        /// </summary>
        public static void CreateButtonToRefresh(Guid currentActiveMenu, List<ButtonRefresh> buttons, Guid id)
        {
            var buttonRefresh = buttons.FirstOrDefault(k => k.Button != null && k.Button.Id == id);
            if (buttonRefresh == null)
            {
                buttonRefresh = new ButtonRefresh { Button = new Renvetec.Api.Common.Button { Id = id }, ActionsToPerform = new RefreshAction[0] };
                buttons.Add(buttonRefresh);
            }

            // Any earlier action for this menu is dropped before the removal is appended, so the
            // button keeps one action per menu.
            buttonRefresh.ActionsToPerform = buttonRefresh.ActionsToPerform
                .Where(k => k.TargetMenuId != currentActiveMenu)
                .Concat(new[] { new RefreshAction { TargetMenuId = currentActiveMenu, IsInThisMenu = false, PositionInMenu = -1 } })
                .ToArray();
        }

        private static Filter<Item>[] GetItemFilters(Repository repository, Guid menuId)
        {
            var json = repository.MenuRepository.GetFilters(menuId);
            var filters = string.IsNullOrEmpty(json) ? null : Filter.Deserialize(json).OfType<Filter<Item>>().ToArray();
            // A menu with no stored filters, or only non-item filters such as category ones, gives
            // null, which the caller reads as "positions unknown".
            return filters != null && filters.Length > 0 ? filters : null;
        }
    }
}
