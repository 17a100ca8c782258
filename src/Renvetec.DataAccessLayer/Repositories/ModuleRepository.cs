/*
 * Maintains the Module records that order and enable main-menu entries, each keyed by the same
 * Guid as the button, menu or category it represents. CreateOrResetModules walks a fixed sequence
 * of builders that share one ref position counter, so each module's Position follows call order.
 * Builders for button-backed modules first find or create the button through MenuRepository, then
 * hand its id to CreateOrResetModule. Query methods read the module set sorted by Position, and
 * the delete and position methods edit the entities in Entities, reached through RepositoryBase
 * together with MenuRepository and CategoryRepository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.Models;
using Renvetec.Models.Common;
using MenuName = Renvetec.Api.Common.MenuName;

namespace Renvetec.DataAccessLayer.Repositories
{
    public partial class ModuleRepository : RepositoryBase
    {
        public ModuleRepository(Repository repository): base(repository)
        {
        }

        public void DeleteAssociatedModule(Guid buttonOrCategoryId)
        {
            // FirstOrDefault tolerates an id with no module, and the early return then makes the
            // call a no-op, so it may be called for any button or category id.
            var module = (from k in Entities.Modules where k.Id == buttonOrCategoryId select k).FirstOrDefault();

            if (module == null)
            {
                return;
            }

            Entities.Modules.Remove(module);
        }


        /// <summary>
        /// Create a Module and associate it to the nextPosition. The position is added after the creation of the module
        /// </summary>
        public void CreateOrResetModule(Guid id, DateTime defaultDate, ref short position, bool isDisabled, bool isLegacy, bool canBeInShowcase, ModuleActionType action)
        {
            var module = (from mod in Entities.Modules where mod.Id == id select mod).SingleOrDefault();

            if (module == null)
            {
                // The module does not exist - create it
                module = new Module { Id = id };
                Entities.Modules.Add(module);
            }

            // Runs for both new and existing modules, so an existing module loses its earlier
            // Default, Position, flags and Action, including a Position set through
            // UpdatePositions.
            module.Default        = defaultDate;
            module.Position       = position;
            module.IsDisabled     = isDisabled;
            module.IsLegacy       = isLegacy;
            module.CanBeInShowcase = canBeInShowcase;
            module.Action         = action;

            // Advancing the caller's counter after assignment keeps it pointing at the next free
            // slot: a call with position 3 stores 3 and leaves 4 for the next builder.
            position++;
        }



        /// <summary>
        /// Unlike CreateOrResetModule, an existing module keeps all its stored values; only a
        /// missing one is created with the given settings.
        /// </summary>
        public void CreateIfNotExistModule(Guid id, DateTime defaultDate, ref short position, bool isDisabled, bool isLegacy, bool canBeInShowcase, ModuleActionType action)
        {
            var module = (from mod in Entities.Modules where mod.Id == id select mod).SingleOrDefault();

            if (module == null)
            {
                // The module does not exist - create it
                module = new Module { 
                   Id                 = id,
                   Default            = defaultDate,
                   Position           = position,
                   IsDisabled         = isDisabled,
                   IsLegacy           = isLegacy,
                   CanBeInShowcase    = canBeInShowcase,
                   Action             = action
                };
                Entities.Modules.Add(module);
            }           

            // Incremented even when the module already existed, so the counter still follows call
            // order and a later new module gets the slot its place in the sequence implies.
            position++;
            
            return;
        }



        public Module[] GetModulesByDisabled(bool disabledModules)
        {
            // Pass true to list disabled modules and false for enabled ones; either list is
            // ordered by Position ascending.
            return Entities.Modules.Where(module => module.IsDisabled == disabledModules).OrderBy(module => module.Position).ToArray();
            
        }
        public Module[] GetModulesShowcasable()
        {
            return Entities.Modules.Where(module => module.CanBeInShowcase == true).OrderBy(module => module.Position).ToArray();

        }


        public Module GetShowcaseModule()
        {
            // Picks the module with the latest Default date; modules made by CreateOrResetModules
            // all get DateTime.MinValue, so while those ties remain this query does not fix which
            // one is returned.
            return Entities.Modules.OrderByDescending(module => module.Default).FirstOrDefault();
            
        }

        public Button GetAssociatedButton(Module module)
        {
            // Buttons are fetched in full and matched in memory; the match works because
            // button-backed modules reuse the button's Guid as their own Id. Returns null when no
            // button has that id.
            return (from button in MenuRepository.GetButtons().ToArray() where button.Id == module.Id select button).SingleOrDefault();
        }

        public int GetLastModulePosition()
        {
            return Entities.Modules.Max(p => p.Position);
        }

        public void CreateOrResetModules()
        {
            // Shared counter starting at 0: Abc gets position 0, Movies 1, TvShows 2, Recents 3
            // and Categories 4, and each later builder continues from where the previous one left
            // it.
            var position = (short)0;            
            CreateAbcModule(ref position, false);
            CreateMoviesModule(ref position, false);
            CreateTvShowsModule(ref position, false);
            CreateRecentsModule(ref position, false);
            CreateCategoriesModule(ref position, false);            
            CreateNextModule(ref position, false);

            CreateRatingModule(ref position, false);
            CreateSagasModule(ref position, false);
            CreateSeenModule(ref position, false);
            CreateUnSeenModule(ref position, false);
            CreateOnGoingModule(ref position, false);

            CreateExplorerModule(ref position, false);
            CreateMusicModule(ref position, false);
            CreateTrinnovModule(ref position, false);
            
            CreateChildrenModule(ref position, true);
                        
            // Create the modules as you create the categories
            CreateModulesFromCategories(ref position, true);
        }



        private void CreateMoviesModule(ref short position, bool isDisabled)
        {
            var moviesMenu = Repository.MenuRepository.GetMenu(MenuName.Movies);
            // Movies is passed isLegacy true; the menu's own Id becomes the module Id, which ties
            // the module to that menu.
            CreateOrResetModule(moviesMenu.Id, DateTime.MinValue, ref position, isDisabled, true, true, ModuleActionType.None);
        }

        private void CreateTvShowsModule(ref short position, bool isDisabled)
        {
            var tvShowsMenu = Repository.MenuRepository.GetMenu(MenuName.TVShows);
            CreateOrResetModule(tvShowsMenu.Id, DateTime.MinValue, ref position, isDisabled, false, true, ModuleActionType.None);
        }

        private void CreateCategoriesModule(ref short position, bool isDisabled)
        {
            var menu = Repository.MenuRepository.GetMenu(MenuName.Categories);
            // Categories, like Abc below, passes canBeInShowcase false, so GetModulesShowcasable
            // leaves it out.
            CreateOrResetModule(menu.Id, DateTime.MinValue, ref position, isDisabled, false, false, ModuleActionType.None);
        }

        private void CreateRecentsModule(ref short position, bool isDisabled)
        {
            var menu = Repository.MenuRepository.GetMenu(MenuName.RecentsVideo);
            CreateOrResetModule(menu.Id, DateTime.MinValue, ref position, isDisabled, false, true, ModuleActionType.None);
        }

        private void CreateAbcModule(ref short position, bool isDisabled)
        {
            var menu = Repository.MenuRepository.GetMenu(MenuName.Abc);
            CreateOrResetModule(menu.Id, DateTime.MinValue, ref position, isDisabled, false, false, ModuleActionType.None);
        }

        public void CreateYourStreamerModule(ref short position, bool isDisabled)
        {
            var menu = Repository.MenuRepository.GetMenu(MenuName.YourStreamer);
            CreateOrResetModule(menu.Id, DateTime.MinValue, ref position, isDisabled, false, true, ModuleActionType.None);
        }

        private void CreateModulesFromCategories(ref short position, bool isDisabled)
        {
            // Each category yields one module keyed by the category Id with action
            // ModuleFromCategory; because position is shared, categories take consecutive slots
            // after the built-in modules, in the order GetCategories returns them.
            foreach (var category in CategoryRepository.GetCategories())
            {
                CreateOrResetModule(category.Id, DateTime.MinValue, ref position, isDisabled, false, true, ModuleActionType.ModuleFromCategory);
            }
        }

        private void CreateMusicModule(ref short position, bool isDisabled)
        {

            // The button is found by the pair ("Module", "Music"), so repeated resets reuse the
            // same button instead of creating another one.
            var musicButton = MenuRepository.GetButtonByUidAndVid("Module", "Music");

            Guid musicButtonId;

            if (musicButton == null)
            {
                musicButtonId = Guid.NewGuid();

                // The new button takes the current position before CreateOrResetModule advances
                // it, so button and module start with the same position value.
                MenuRepository.CreateButtonWithUid(musicButtonId, Guid.Empty, position, "Module", "Music", "component/Themes/Modules/Music", "component/Themes/MainMenu/Back", "component/Themes/MainMenu/BackRollOver");
            }
            else
            {
                musicButtonId = musicButton.Id;
            }

            // Reusing musicButtonId makes the module and its button share one Guid, which
            // GetAssociatedButton and DeleteModule rely on.
            CreateOrResetModule(musicButtonId, DateTime.MinValue, ref position, isDisabled, false, false, ModuleActionType.Music);
        }


        /// <summary>
        /// trinnov module creation
        /// </summary>
        public void CreateTrinnovModule(ref short position, bool isDisabled)
        {


            // Same find-or-create pattern as CreateMusicModule, keyed on ("Module", "Trinnov"),
            // ending with action Trinnov.
            var musicButton = MenuRepository.GetButtonByUidAndVid("Module", "Trinnov");

            Guid musicButtonId;

            if (musicButton == null)
            {
                musicButtonId = Guid.NewGuid();

                MenuRepository.CreateButtonWithUid(musicButtonId, Guid.Empty, position, "Module", "Trinnov", "component/Themes/Modules/Trinnov", "component/Themes/MainMenu/Back", "component/Themes/MainMenu/BackRollOver");
            }
            else
            {
                musicButtonId = musicButton.Id;
            }

            CreateOrResetModule(musicButtonId, DateTime.MinValue, ref position, isDisabled, false, false, ModuleActionType.Trinnov);
        }









        private void CreateExplorerModule(ref short position, bool isDisabled)
        {
            // Button-backed like Music, keyed on ("Module", "Explorer"); this module's action is
            // Files.
            var explorerButton = MenuRepository.GetButtonByUidAndVid("Module", "Explorer");

            Guid explorerButtonId;

            if (explorerButton == null)
            {
                explorerButtonId = Guid.NewGuid();

                MenuRepository.CreateButtonWithUid(explorerButtonId, Guid.Empty, position, "Module", "Explorer", "component/Themes/Modules/Explorer", "component/Themes/MainMenu/Back", "component/Themes/MainMenu/BackRollOver");
            }
            else
            {
                explorerButtonId = explorerButton.Id;
            }

            CreateOrResetModule(explorerButtonId, DateTime.MinValue, ref position, isDisabled, false, false, ModuleActionType.Files);
        }

        private void CreateSagasModule(ref short position, bool isDisabled)
        {
            var sagasButton = MenuRepository.GetButtonByUidAndVid("Module", "Sagas");

            Guid menuId;

            if (sagasButton == null)
            {
                menuId = Guid.NewGuid();

                MenuRepository.CreateButtonWithUid(menuId, Guid.Empty, position, "Module", "Sagas", "component/Themes/Modules/Sagas", "component/Themes/MainMenu/Back", "component/Themes/MainMenu/BackRollOver");

                // The menu filter is built only when the button is new: enabled items of type
                // CustomGroup, passed through the parental filter and ordered by group title. An
                // existing Sagas button keeps whatever menu it already has.
                var filter = Filter.Serialize(new Filter<Item>[] { new IsEnabledFilter(), new ItemTypeFilter(new[] { ItemType.CustomGroup }), new ParentalFilter(), new OrderByGroupeTitle() });

                MenuRepository.CreateMenuToFactory(menuId, "Movies", null, filter);
            }
            else
            {
                menuId = sagasButton.Id;
            }

            CreateOrResetModule(menuId, DateTime.MinValue, ref position, isDisabled, false, true, ModuleActionType.None);
        }

        private void CreateRatingModule(ref short position, bool isDisabled)
        {
            var ratingButton = MenuRepository.GetButtonByUidAndVid("Module", "Rating");

            Guid menuId;

            if (ratingButton == null)
            {
                menuId = Guid.NewGuid();

                MenuRepository.CreateButtonWithUid(menuId, Guid.Empty, position, "Module", "Rating", "component/Themes/Modules/Cup", "component/Themes/MainMenu/Back", "component/Themes/MainMenu/BackRollOver");

                // The Rating menu lists enabled movies and TV shows ordered by rating, with
                // parental filtering; as with Sagas, it is written only on first creation.
                var filter = Filter.Serialize(new Filter<Item>[] { new IsEnabledFilter(), new ItemTypeFilter(new[] { ItemType.Movie, ItemType.TVShow }), new OrderByFilterRating(), new ParentalFilter() });

                MenuRepository.CreateMenuToFactory(menuId, "Movies", null, filter);
            }
            else
            {
                menuId = ratingButton.Id;
            }

            CreateOrResetModule(menuId, DateTime.MinValue, ref position, isDisabled, false, true, ModuleActionType.None);
        }


        public void UpdatePositions(Dictionary<Guid, int> positions)
        {
            // Each key must be the Id of an existing module and each value must fit in a short,
            // since it is cast before being stored; modules absent from the dictionary keep their
            // position.
            foreach (var modulePosition in positions)
            {
                (from k in Entities.Modules where k.Id == modulePosition.Key select k).SingleOrDefault().Position = (short)modulePosition.Value;
            }
        }

        public void DeleteModule(Guid moduleId)
        {
            var module = (from k in Entities.Modules where k.Id == moduleId select k).FirstOrDefault();
            if (module != null)
            {
                Entities.Modules.Remove(module);
            }

            // Runs even when no module matched, so a menu and button with this id are still passed
            // for removal.
            MenuRepository.DeleteMenuAndAssociateButton(moduleId);
        }
    }
}
