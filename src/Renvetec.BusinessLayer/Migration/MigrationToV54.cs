/*
 * Calls CreateTable<Menu>(), loads the TV-shows menu and rewrites its filter list. When the
 * deserialized list starts with a Filter<Item> and holds a LimitFilterItem, the first such limit
 * filter is removed.
 */
using System.Collections.Generic;
using System.Linq;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;
using MenuName = Renvetec.Api.Common.MenuName;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV54 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 54; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            CreateTable<Menu>();
            Menu menu = Repository.MenuRepository.GetMenu(MenuName.TVShows);
            List<Filter> currentMenuFilters = Filter.Deserialize(menu.Filters).ToList();
            if (currentMenuFilters.Any()
                && currentMenuFilters[0] is Filter<Item>
                && currentMenuFilters.OfType<LimitFilterItem>().Any())
            {
                // Only the first LimitFilterItem is removed, so any further ones stay in the list.
                currentMenuFilters.Remove(currentMenuFilters.OfType<LimitFilterItem>().FirstOrDefault());
            }
            // The list is serialized back and saved even when nothing was removed.
            menu.Filters = Filter.Serialize(currentMenuFilters.ToArray());
            Repository.SaveChanges();
        }
    }
}
