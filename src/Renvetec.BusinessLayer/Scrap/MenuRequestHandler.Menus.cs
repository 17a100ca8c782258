/*
 * Fills an API Menu from a stored menu, from an item's children or from a first letter. Each path
 * builds a filter set and runs it through MenuRepository.Queryable, or reads a stored menu's own
 * buttons. It then pages the result with GetSubElements(start, take, out count), maps the rows to
 * buttons and stores the total in Count for paging. Bad input is reported through the returned
 * ErrorCode instead of an exception, and the Menu passed in is filled in place.
 */
using System;
using System.Linq;
using Renvetec.Api.Common;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using Renvetec.Models.Common;
using Menu = Renvetec.Api.Common.Menu;
using Settings = Renvetec.DataAccessLayer.DataAccessObjects.Settings;
using Button = Renvetec.Api.Common.Button;
using LinkType = Renvetec.Models.Common.LinkType;
using ItemType = Renvetec.Models.Common.ItemType;
using Category = Renvetec.Models.Category;

namespace Renvetec.BusinessLayer.Scrap
{
    public partial class MenuRequestHandler
    {
        /// <summary>
        /// A stored menu: its items or categories through its filters, or else its own buttons
        /// </summary>
        private static ErrorCode InitMenuFromMenu(Menu newMenu, Renvetec.Models.Menu menu, int start, int take, Settings settings, Repository repository)
        {
            // A missing menu yields WrongParameter and leaves newMenu untouched.
            if (menu == null)
            {
                return ErrorCode.WrongParameter;
            }

            newMenu.Id = menu.Id;
            newMenu.Title = menu.Name;
            // Here the settings background wins over the menu's own, while InitMenuFromItem
            // prefers the item's background over the settings.
            newMenu.Background = settings.BackgroundHash ?? menu.Background;
            MenuCode code;
            // An empty or unknown Code string falls back to MenuCode.Videos.
            newMenu.Code = Enum.TryParse(menu.Code, out code) ? code : MenuCode.Videos;

            var filters = string.IsNullOrEmpty(menu.Filters) ? new Filter[0] : Filter.Deserialize(menu.Filters);
            int count;
            // Item filters take precedence. If both item and category filters are stored, only the
            // item ones apply. With neither, the menu's own buttons are listed, ordered by
            // Position.
            if (filters.OfType<Filter<Item>>().Any())
            {
                var items = repository.MenuRepository.Queryable(filters.OfType<Filter<Item>>().ToArray(), repository.Entities.Items, QueryableCallType.Classic);
                // ToArray runs the paged query first, so InitButtonFromItemEx is applied in memory
                // to at most take rows.
                newMenu.Buttons = items.GetSubElements(start, take, out count).ToArray().Select(InitButtonFromItemEx).ToArray();
            }
            else if (filters.OfType<Filter<Category>>().Any())
            {
                var categories = repository.MenuRepository.Queryable(filters.OfType<Filter<Category>>().ToArray());
                newMenu.Buttons = categories.GetSubElements(start, take, out count).ToArray()
                    .Select(k => new Button { Id = k.Id, Type = ButtonType.Category, Text = k.Name, Icon = k.IconHash, Background = k.BackIconHash })
                    .ToArray();
            }
            else
            {
                var buttons = repository.MenuRepository.GetMenuButtons(menu.Id).OrderBy(k => k.Position);
                newMenu.Buttons = buttons.GetSubElements(start, take, out count).ToArray()
                    .Select(k => new Button { Id = k.Id, Type = ButtonType.Menu, Text = k.Text, Icon = k.IconHash, Background = k.BackHash })
                    .ToArray();
            }

            newMenu.Count = count;
            return ErrorCode.Success;
        }

        /// <summary>
        /// The children of an item: the items of a group, the seasons of a TV show, the episodes of a season
        /// </summary>
        private static ErrorCode InitMenuFromItem(Menu menu, Guid id, int start, int take, Repository repository, Settings settings, bool isAllowedForChildren)
        {
            // Only four columns are loaded. SingleOrDefault throws if more than one item has this
            // Id.
            var item = repository.Entities.Items.Where(k => k.Id == id).Select(k => new { k.Id, k.Title, k.Type, k.BackgroundHash }).SingleOrDefault();
            if (item == null)
            {
                return ErrorCode.ItemNotFound;
            }

            menu.Id = item.Id;
            menu.Title = item.Title;
            menu.Background = item.BackgroundHash ?? settings.BackgroundHash;
            menu.Code = MenuCode.RestoreBackAndShowButtons;

            // The parent type picks the link. A TV show lists seasons, a season lists episodes,
            // and any other type is read as a group.
            var linkType = item.Type == ItemType.TVShow ? LinkType.TVShowToSeason
                : item.Type == ItemType.TVShowSeason ? LinkType.SeasonToEpisode
                : LinkType.GroupToItem;
            // These ids carry no order. The order comes from Item.Position once the enabled and
            // parental filters have applied.
            var children = repository.ItemRepository.GetUnorderedActivatedChildsIds(id, linkType);

            Filter<Item>[] filters =
            {
                new IsEnabledFilter(),
                new ParentalFilter(),
            };
            var items = repository.MenuRepository.Queryable(filters, repository.Entities.Items.Where(k => children.Contains(k.Id)), QueryableCallType.Classic)
                .OrderBy(k => k.Item.Position);

            int count;
            menu.Buttons = items.GetSubElements(start, take, out count).ToArray().Select(InitButtonFromItemEx).ToArray();
            menu.Count = count;
            return ErrorCode.Success;
        }

        /// <summary>
        /// The items whose title starts with a letter ("#": with no letter)
        /// </summary>
        private static ErrorCode InitMenuFromLetter(Menu menu, string letterName, int start, int take, Settings settings, Repository repository)
        {
            // An empty letter is rejected. "#" selects titles that do not start with a letter. Any
            // other value is lower-cased, e.g. "B" filters on "b".
            if (string.IsNullOrEmpty(letterName))
            {
                return ErrorCode.WrongParameter;
            }

            menu.Title = letterName;
            menu.Background = settings.BackgroundHash;
            menu.Code = MenuCode.Abc;

            // Types outside these four, such as seasons and episodes, are left out, and
            // OrderByGroupeTitle sets the order before paging.
            Filter<Item>[] filters =
            {
                new ItemTypeFilter(ItemType.Movie, ItemType.Custom, ItemType.TVShow, ItemType.CustomGroup),
                letterName == "#" ? (Filter<Item>)new StartWithNotLetterFilter() : new StartWithFirstLetterFilter { FirstLetter = letterName.ToLowerInvariant() },
                new IsEnabledFilter(),
                new ParentalFilter(),
                new OrderByGroupeTitle()
            };
            var items = repository.MenuRepository.Queryable(filters, repository.Entities.Items, QueryableCallType.Classic);

            int count;
            menu.Buttons = items.GetSubElements(start, take, out count).ToArray().Select(InitButtonFromItemEx).ToArray();
            menu.Count = count;
            return ErrorCode.Success;
        }
    }
}
