/*
 * Migration to database version 31 that calls CreateTable for Menu, rewrites the Filters of the
 * Categories menu, calls CreateTable for Category, and saves everything in one SaveChanges.
 */
using System.Linq;
using Renvetec.Api.Common;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;
using Menu = Renvetec.Models.Menu;
using Category = Renvetec.Models.Category;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV31 : MigrationTask
    {
        public override bool SetVersion
        {
            get { return true; }
        }

        public override int DbVersion
        {
            get { return 31; }
        }

        protected override void DoWork()
        {
            CreateTable<Menu>();

            // The menu is matched by either Code or Name equal to "Categories", and only the first
            // match is changed.
            var menu = Repository.Entities.Menus
                .Where(m => m.Code == "Categories" || m.Name == "Categories").FirstOrDefault();

            // The JSON holds three type-tagged filter entries: categories of type Video or Custom,
            // the disabled-category filter, and ordering by category position. Each "__type" names
            // the class and assembly to rebuild. When no menu matches, this step is skipped and
            // the rest of the migration still runs.
            if (menu != null)
                menu.Filters = "[{\"__type\":\"Renvetec.DataAccessLayer.Filters.CategoryTypeFilter, Renvetec.DataAccessLayer\",\"CategoryTypes\":[\"Video\",\"Custom\"]},{\"__type\":\"Renvetec.DataAccessLayer.Filters.CategoryDisabledFilter, Renvetec.DataAccessLayer\"},{\"__type\":\"Renvetec.DataAccessLayer.Filters.OrderByCategoryPosition, Renvetec.DataAccessLayer\"}]";


            CreateTable<Category>();

            Repository.SaveChanges();
        }
    }
}
