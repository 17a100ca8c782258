/*
 * Builds menu rows through the repository it is given. CreateMediaMenu adds a top-level button
 * with a fresh id and hands that button to CreateVideoMenu. The two query helpers store a menu
 * under a button, with a serialized filter array as the menu's action.
 */
using System;
using Renvetec.Api.Common;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using Button = Renvetec.Models.Button;
using Category = Renvetec.Models.Category;

namespace Renvetec.BusinessLayer.Factories
{
    public partial class MenuFactory
    {
        #region Properties
        private Repository Repository { get; set; }
        #endregion

        #region Constructors
        public MenuFactory(Repository repository)
        {
            Repository = repository;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Create Root Menu Button
        /// </summary>
        public void CreateMediaMenu()
        {
            // Guid.Empty and 0 are passed as the second and third arguments; the returned button
            // is passed on, and the query helpers key their menus by its Id.
            var action = Repository.MenuRepository.CreateButtonWithUid(Guid.NewGuid(), Guid.Empty, 0,"MediaMenu", "Video",
                "component/Themes/MainMenu/Movies",
                "component/Themes/MainMenu/Back",
                "component/Themes/MainMenu/BackRollOver");

            CreateVideoMenu(action);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Table items filters (item is required)
        /// </summary>
        /// <param name="button"></param>
        /// <param name="filters"></param>
        /// <param name="code"></param>
        /// <param name="name"></param>
        private void CreateQueryPosterMenu(Button button, Filter<Item>[] filters, MenuCode code, string name)
        {
            // The filters become a single string stored as the menu's action info, and the
            // MenuCode is stored by its enum member name, so renaming a member changes what is
            // written.
            var actionInfo = Filter.Serialize(filters);
            Repository.MenuRepository.CreateMenuToFactory(button.Id, code.ToString(), name, actionInfo);
        }

        /// <summary>
        /// Table category filters (category is required)
        /// </summary>
        /// <param name="button"></param>
        /// <param name="filters"></param>
        /// <param name="code"></param>
        /// <param name="name"></param>
        private void CreateQueryCategoryMenu(Button button, Filter<Category>[] filters, MenuCode code, string name)
        {
            // Stored the same way as in CreateQueryPosterMenu, but the filters target categories
            // instead of items.
            var actionInfo = Filter.Serialize(filters);
            Repository.MenuRepository.CreateMenuToFactory(button.Id, code.ToString(), name, actionInfo);
        }

        #endregion
    }
}
