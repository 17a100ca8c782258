/*
 * Creates the home-screen modules that each show a filtered list of items. Each module is
 * identified by a Vid: "Next", "Seen", "UnSeen", "OnGoing" or "Children". Each Create*Module
 * method pairs its Vid with an icon and calls CreateFilteredModule. That method reuses the
 * "Module" button with this Vid if one exists. Otherwise it creates the button and a menu that
 * stores the serialized result of GetModuleFilters. It then hands the menu to CreateOrResetModule
 * together with the caller's position counter.
 */
using System;
using System.Linq;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Repositories
{
    /// <summary>
    /// Modules of the home screen that show a filtered list of items (next episodes, seen, unseen, on going, children)
    /// </summary>
    public partial class ModuleRepository
    {
        /// <summary>
        /// Filters of the menu of a module, by the Vid of its button
        /// </summary>
        public static Filter[] GetModuleFilters(string vid)
        {
            // Any Vid other than these five returns null.
            switch (vid)
            {
                // Only "Next" filters ItemFromNextView rows. The other four modules filter Item
                // rows.
                case "Next":
                    return new Filter<ItemFromNextView>[] { new ItemFromNextViewTypeFilter(ItemType.Movie, ItemType.Custom, ItemType.TVShowEpisode), new ParentalFilterForNextView() };
                case "Seen":
                    // Seen and OnGoing differ only in their seen state: both list the most
                    // recently modified groups first. UnSeen sorts by title instead.
                    return new Filter<Item>[] { new IsEnabledFilter(), new ItemTypeFilter(ItemType.Movie, ItemType.Custom, ItemType.TVShow), new SeenStateFilter(SeenState.Seen), new ParentalFilter(), new OrderByGroupeModification(Orientation.Descending) };
                case "UnSeen":
                    return new Filter<Item>[] { new IsEnabledFilter(), new ItemTypeFilter(ItemType.Movie, ItemType.Custom, ItemType.TVShow), new SeenStateFilter(SeenState.Unseen), new ParentalFilter(), new OrderByGroupeTitle() };
                case "OnGoing":
                    return new Filter<Item>[] { new IsEnabledFilter(), new ItemTypeFilter(ItemType.Movie, ItemType.Custom, ItemType.TVShow), new SeenStateFilter(SeenState.Ongoing), new ParentalFilter(), new OrderByGroupeModification(Orientation.Descending) };
                // This module adds CustomGroup to the item types. It keeps only child-allowed
                // items through IsForChildrenFilter and has no ParentalFilter.
                case "Children":
                    return new Filter<Item>[] { new IsEnabledFilter(), new ItemTypeFilter(ItemType.Movie, ItemType.Custom, ItemType.TVShow, ItemType.CustomGroup), new IsForChildrenFilter(), new OrderByGroupeTitle() };
                default:
                    return null;
            }
        }

        private void CreateNextModule(ref short position, bool isDisabled)
        {
            CreateFilteredModule("Next", "component/Themes/Modules/Next", ref position, isDisabled);
        }

        private void CreateSeenModule(ref short position, bool isDisabled)
        {
            CreateFilteredModule("Seen", "component/Themes/Modules/Seen", ref position, isDisabled);
        }

        private void CreateUnSeenModule(ref short position, bool isDisabled)
        {
            CreateFilteredModule("UnSeen", "component/Themes/Modules/UnSeen", ref position, isDisabled);
        }

        private void CreateOnGoingModule(ref short position, bool isDisabled)
        {
            CreateFilteredModule("OnGoing", "component/Themes/Modules/OnGoing", ref position, isDisabled);
        }

        private void CreateChildrenModule(ref short position, bool isDisabled)
        {
            CreateFilteredModule("Children", "component/Themes/Modules/Children", ref position, isDisabled);
        }

        private void CreateFilteredModule(string vid, string icon, ref short position, bool isDisabled)
        {
            // A button already found here keeps the menu it was created with. Later changes to
            // GetModuleFilters therefore reach only modules whose button does not exist yet.
            var button = MenuRepository.GetButtonByUidAndVid("Module", vid);
            Guid menuId;

            if (button == null)
            {
                menuId = Guid.NewGuid();
                // The new button takes the current position, and Guid.Empty is passed as its
                // second id.
                MenuRepository.CreateButtonWithUid(menuId, Guid.Empty, position, "Module", vid, icon, "component/Themes/MainMenu/Back", "component/Themes/MainMenu/BackRollOver");
                MenuRepository.CreateMenuToFactory(menuId, vid, null, Filter.Serialize(GetModuleFilters(vid)));
            }
            else
            {
                menuId = button.Id;
            }

            // The same position is passed on by reference, so any change CreateOrResetModule makes
            // to it is seen by the caller's next Create*Module call.
            CreateOrResetModule(menuId, DateTime.MinValue, ref position, isDisabled, false, true, ModuleActionType.None);
        }
    }
}
