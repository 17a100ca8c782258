/*
 * Builds the video menu tree under a given button. It first records a Videos menu for that button,
 * then adds one button per sub-menu, each at an increasing position. Six sub-menus get query
 * filters that select and order items or categories: all titles, movies, TV shows, recent videos,
 * categories, and a list ordered by modification date. Three more (music videos, photos, explorer)
 * get a menu with no filters. CreateVideoButton makes each button with a new guid, a text key
 * prefixed Menu. and the main menu back images.
 */
using System;
using Renvetec.Api.Common;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.Models;
using Button = Renvetec.Models.Button;
using Category = Renvetec.Models.Category;
using ItemType = Renvetec.Models.Common.ItemType;
using CategoryType = Renvetec.Models.Common.CategoryType;

namespace Renvetec.BusinessLayer.Factories
{
    public partial class MenuFactory
    {
        #region Private Methods
        /// <summary>
        /// Create the video menu under the root button: its sub-menus and their filters
        /// </summary>
        private void CreateVideoMenu(Button action)
        {
            Repository.MenuRepository.CreateMenuToFactory(action.Id, MenuCode.Videos.ToString(), MenuName.Videos.ToString(), null);
            // Shared counter passed by ref. Each button takes the current value before it is
            // incremented, so Abc gets 0, Movies 1, and so on up to Explorer 8.
            short position = 0;

            // Every item menu applies the enabled and parental filters plus an ordering. Abc
            // covers movies, customs, TV shows and custom groups, all sorted by group title.
            CreateQueryPosterMenu(CreateVideoButton(action, ref position, MenuName.Abc),
                new Filter<Item>[] { new ItemTypeFilter(ItemType.Movie, ItemType.Custom, ItemType.TVShow, ItemType.CustomGroup), new IsEnabledFilter(), new ParentalFilter(), new OrderByGroupeTitle() },
                MenuCode.Abc, MenuName.Abc.ToString());
            CreateQueryPosterMenu(CreateVideoButton(action, ref position, MenuName.Movies),
                new Filter<Item>[] { new ItemTypeFilter(ItemType.Movie, ItemType.Custom), new IsEnabledFilter(), new ParentalFilter(), new OrderByGroupeTitle() },
                MenuCode.Movies, MenuName.Movies.ToString());
            CreateQueryPosterMenu(CreateVideoButton(action, ref position, MenuName.TVShows),
                new Filter<Item>[] { new ItemTypeFilter(ItemType.TVShow), new IsEnabledFilter(), new ParentalFilter(), new OrderByGroupeTitle() },
                MenuCode.TVShows, MenuName.TVShows.ToString());
            // Recent videos list episodes instead of whole shows, keep only recent items, and sort
            // newest created first.
            CreateQueryPosterMenu(CreateVideoButton(action, ref position, MenuName.RecentsVideo),
                new Filter<Item>[] { new ItemTypeFilter(ItemType.Movie, ItemType.Custom, ItemType.TVShowEpisode), new IsRecentFilter(), new IsEnabledFilter(), new ParentalFilter(), new OrderByGroupeCreation(Orientation.Descending) },
                MenuCode.RecentsVideo, MenuName.RecentsVideo.ToString());
            // This is the only category-based menu. It takes video and custom categories, applies
            // CategoryDisabledFilter and orders by category position.
            CreateQueryCategoryMenu(CreateVideoButton(action, ref position, MenuName.Categories),
                new Filter<Category>[] { new CategoryTypeFilter(CategoryType.Video, CategoryType.Custom), new CategoryDisabledFilter(), new OrderByCategoryPosition() },
                MenuCode.Categories, MenuName.Categories.ToString());
            // Same item types as the Movies menu, but ordered by modification date, latest first.
            CreateQueryPosterMenu(CreateVideoButton(action, ref position, MenuName.YourStreamer),
                new Filter<Item>[] { new ItemTypeFilter(ItemType.Movie, ItemType.Custom), new IsEnabledFilter(), new ParentalFilter(), new OrderByGroupeModification(Orientation.Descending) },
                MenuCode.YourStreamer, MenuName.YourStreamer.ToString());

            // Menus of the applications of the former main menu: they carry no filter
            foreach (var legacy in new[] { MenuName.MusicVideos, MenuName.Photos, MenuName.Explorer })
            {
                var button = CreateVideoButton(action, ref position, legacy);
                // Both the code and the name of the menu are the MenuName text, for example
                // Photos.
                Repository.MenuRepository.CreateMenuToFactory(button.Id, legacy.ToString(), legacy.ToString(), null);
            }
        }

        private Button CreateVideoButton(Button action, ref short position, MenuName name)
        {
            // The button text is the key Menu. followed by the name, for example Menu.Movies.
            // position++ hands out the current value and then raises the caller's counter.
            return Repository.MenuRepository.CreateButtonWithText(Guid.NewGuid(), action.Id, position++, "Menu." + name,
                "component/Themes/MainMenu/Back", "component/Themes/MainMenu/BackRollOver");
        }
        #endregion
    }
}
