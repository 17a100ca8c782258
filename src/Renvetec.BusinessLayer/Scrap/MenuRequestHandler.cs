/*
 * Builds a menu result for one user's collection. It opens a repository scoped to that user and
 * collection, loads the settings and clamps the paging values. It then picks a fill routine by
 * request type; each routine fills the shared Menu object in place and returns an error code. The
 * category routine filters, orders and pages items through the menu repository, then turns each
 * one into a Button with InitButtonFromItemEx. Before returning, an empty button array is replaced
 * by null, and the menu is returned even when an error code was set.
 */
using System.Data.Entity.Core.EntityClient;
using System.Linq;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.DataAccessLayer.DataAccessObjects;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using System;
using System.Collections.Generic;
using Renvetec.Models.Common;
using System.Transactions;
using Menu = Renvetec.Api.Common.Menu;
using Settings = Renvetec.DataAccessLayer.DataAccessObjects.Settings;
using Button = Renvetec.Api.Common.Button;
using SeenState = Renvetec.Api.Common.SeenState;
using AdditionalItemType = Renvetec.Api.Common.AdditionalItemType;

namespace Renvetec.BusinessLayer.Scrap
{
    /// <summary>
    /// Use this class to get Menu with name, id or type. 
    /// </summary>
    public partial class MenuRequestHandler
    {
        /// <summary>
        /// Returns early without assigning Menu when settings are missing. Every other path assigns
        /// the filled or still-empty menu alongside whatever error code the dispatch produced.
        /// </summary>
        public MenuResult Get(MenuRequest menuRequest, Guid userId, bool isAllowedForChildren)
        {
            MenuResult menuResult = new MenuResult();
            Menu menu = new Menu();

            using (Repository repository = new Repository(new UserPaths(userId, menuRequest.Collection)))
            {
                // The parental flag is set on the menu repository before any query in this method
                // runs through it.
                repository.MenuRepository.IsParentalControlActive = isAllowedForChildren;

                Settings settings = repository.SettingsRepository.GetSettings();
                if (settings == null)
                {
                    menuResult.ErrorCode = ErrorCode.SettingsNotFound;
                    return menuResult;
                }

                // Clamping writes back into the caller's request object, so the caller sees the
                // adjusted values. For example, Start -5 becomes 0, and Take -1 or 250 becomes
                // 100, while a Take of 0 through 100 is kept.
                if (menuRequest.Start < 0)
                {
                    menuRequest.Start = 0;
                }
                if (menuRequest.Take < 0 || menuRequest.Take > 100)
                {
                    menuRequest.Take = 100;
                }

                switch (menuRequest.Type)
                {
                    case MenuType.Menu: 
                        // A name, when present, wins over the id; the id is used only when ByName
                        // is null.
                        if (menuRequest.ByName == null)
                        {
                            menuResult.ErrorCode = InitMenuFromMenu(menu, menuRequest.ById, menuRequest.Start, menuRequest.Take, settings, repository);
                        }
                        else
                        {
                            menuResult.ErrorCode = InitMenuFromMenu(menu, menuRequest.ByName, menuRequest.Start, menuRequest.Take, settings, repository);
                        }
                        break;
                    
                    case MenuType.Item: 
                        menuResult.ErrorCode = InitMenuFromItem(menu, menuRequest.ById, menuRequest.Start, menuRequest.Take, repository, settings, isAllowedForChildren);
                        break;
                    
                    case MenuType.Category: 
                        menuResult.ErrorCode = InitMenuFromCategory(menu, menuRequest.ById, menuRequest.Start, menuRequest.Take, repository, settings);
                        break;
                    
                    case MenuType.Letter: 
                        menuResult.ErrorCode = InitMenuFromLetter(menu, menuRequest.LetterName, menuRequest.Start, menuRequest.Take, settings, repository);
                        break;
                    
                    // An unknown type leaves the menu as a fresh empty object, which Get still
                    // returns with WrongParameter.
                    default:
                        menuResult.ErrorCode = ErrorCode.WrongParameter;
                        break;
                }

                // Callers get null instead of an empty array; a null Buttons value is left
                // unchanged.
                if (menu.Buttons != null && menu.Buttons.Length == 0)
                {
                    menu.Buttons = null;
                }

                menuResult.Menu = menu;
                return menuResult;
            }
        }

        private static ErrorCode InitMenuFromMenu(Menu newMenu, Guid id, int start, int take, Settings settings, Repository repository)
        {
            // SingleOrDefault yields null when no menu has this id and throws when more than one
            // does. The null is handed on to the shared overload.
            Renvetec.Models.Menu menu = repository.Entities.Menus.Where(k => k.Id == id).SingleOrDefault();
            return InitMenuFromMenu(newMenu, menu, start, take, settings, repository);
        }

        private static ErrorCode InitMenuFromMenu(Menu newMenu, String name, int start, int take, Settings settings, Repository repository)
        {
            // A name shared by two menus makes SingleOrDefault throw rather than pick one.
            Renvetec.Models.Menu menu = repository.Entities.Menus.Where(k => k.Name == name).SingleOrDefault();
            return InitMenuFromMenu(newMenu, menu, start, take, settings, repository);
        }

        private static ErrorCode InitMenuFromCategory(Menu menu, Guid id, int start, int take, Repository repository, Settings settings)
        {
            // Get has already returned when settings are null, so this check never fires on calls
            // coming from Get.
            if (settings == null)
            {
                return ErrorCode.MenuSettingsNotFound;
            }

            // Only Id and Type are fetched, so the full category row is not loaded. A null result
            // means no category has this id.
            var zipCategory = repository.Entities.Categories.Where(k => k.Id == id)
                                                          .Select(k => new { k.Id, k.Type })
                                                          .SingleOrDefault(); 
            if (zipCategory == null)
            {
                return ErrorCode.WrongParameter;
            }

            menu.Id = zipCategory.Id; 
            menu.Background = settings.BackgroundHash;
            menu.Code = MenuCode.RestoreBackAndShowButtons;

            // The item query applies, in this order, category membership for the id, ordering by
            // group title, the enabled check and the parental filter.
            Filter<Renvetec.Models.Item>[] filters = { 
                new IsVideoInCategoryFilter(id),
                new OrderByGroupeTitle(),
                new IsEnabledFilter(),
                new ParentalFilter() 
            };
            var itemsquery = repository.MenuRepository.Queryable<Renvetec.Models.Item>(filters, 
                repository.Entities.Items, QueryableCallType.Classic);
            
            int count; 
            // The page is cut from start with size take, and the count returned through the out
            // parameter becomes menu.Count.
            itemsquery = itemsquery.GetSubElements(start, take, out count);
            menu.Count = count;

            menu.Buttons = itemsquery.Select(InitButtonFromItemEx).ToArray();

            return ErrorCode.Success;
        }

        /// <summary>
        /// Copies item fields onto a new Button. Enums are converted with To, and date values are
        /// sent as Ticks.
        /// </summary>
        public static Button InitButtonFromItemEx(ItemEx k)
        {
            Button b = new Button()
            {
                Id = k.Item.Id,
                Type = k.Item.Type.To<ButtonType>(),
                SeenState = k.Item.SeenState.To<SeenState>(),
                Icon = k.Item.PosterHash,
                Background = k.Item.BackgroundHash,
                IsDisabled = k.Item.IsDisabled,
                Text = k.Item.Title,
                Episode = k.Item.Position,
                CreationDate = k.Item.Creation.Ticks,
                IsAllowedForChildren = k.Item.IsAllowedForChildren,
                DefaultSoundtrackId = k.Item.DefaultSoundtrackId,
                PersonalSoundtrackId = k.Item.PersonalSoundtrackId,
                LastTimeDefaultSoundtrackChecked = k.Item.LastTimeDefaultSoundtrackChecked.Ticks,
                AdditionalItem = k.Item.AdditionalItem.To<AdditionalItemType>(),
                AnimatedBackgroundId = k.Item.AnimatedBackgroundId,
                LastTimeAnimatedBackgroundChecked = k.Item.LastTimeAnimatedBackgroundChecked.Ticks,
                IsAnimatedBackgroundEnabled = k.Item.IsAnimatedBackgroundEnabled
            };

            // Without a video record, the video-only fields stay at their defaults.
            if(k.Video != null)
            {
                // A missing Aired date becomes DateTime.MinValue, whose Ticks value is 0.
                b.Aired = k.Video.Aired.GetValueOrDefault().Ticks;
                b.Rating100 = k.Video.Rating100;
                b.Duration = k.Video.Runtime;
                b.Container = k.Video.Container;
                b.VideoDefinition = k.Video.VideoDefinition; 
            }

            return b;
        }
    }
}
