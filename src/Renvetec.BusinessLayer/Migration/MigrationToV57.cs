/*
 * Adds ItemType.Custom to menu filters. Every menu whose Filters string is not null is
 * deserialized, and in each one the first ItemTypeFilter whose ItemTypes holds Movie but not
 * Custom gets Custom appended. Each list is re-serialized, and one SaveChanges writes all menus.
 */
using System.Linq;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV57 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 57; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            CreateTable<Menu>();
            var menus = Repository.Entities.Menus.Where(menu => menu.Filters != null);

            foreach (var menu in menus)
            {
                var currentMenuFilters = Filter.Deserialize(menu.Filters).ToList();

                for (int i = 0; i < currentMenuFilters.Count; i++)
                {
                    var filter = currentMenuFilters[i] as ItemTypeFilter;

                    if (filter != null
                        && filter.ItemTypes != null
                        && filter.ItemTypes.Contains(ItemType.Movie)
                        && !filter.ItemTypes.Contains(ItemType.Custom))
                    {
                        filter.ItemTypes.Add(ItemType.Custom);
                        // The break stops at the first matching filter, so a second qualifying
                        // ItemTypeFilter in the same menu is left unchanged.
                        break;
                    }
                }

                // Serialization runs for every menu read, including menus where nothing matched.
                var filters = Filter.Serialize(currentMenuFilters.ToArray());
                menu.Filters = filters;
            }

            Repository.SaveChanges();
        }
    }
}
