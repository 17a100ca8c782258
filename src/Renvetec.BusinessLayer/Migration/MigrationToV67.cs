/*
 * Replaces StartWithNotLetterFilter with StartWithNumberFilter in menu filters. For each menu with
 * a non-null Filters string whose list begins with a Filter<Item> and holds a
 * StartWithNotLetterFilter, the first such filter is removed. A StartWithNumberFilter is appended
 * unless one is already there, and the list is re-serialized.
 */
using System.Linq;
using Renvetec.Models;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV67 : MigrationTask
    {

        public override int DbVersion
        {
            get { return 67; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            var menus = Repository.Entities.Menus.Where(menu => menu.Filters != null);
            foreach (var menu in menus)
            {
                var currentMenuFilters = Filter.Deserialize(menu.Filters).ToList();

                if (currentMenuFilters.Any()
                    && currentMenuFilters[0] is Filter<Item>
                    && currentMenuFilters.OfType<StartWithNotLetterFilter>().Any())
                {
                    currentMenuFilters.Remove(currentMenuFilters.OfType<StartWithNotLetterFilter>().FirstOrDefault());
                    if (!currentMenuFilters.OfType<StartWithNumberFilter>().Any())
                    {
                        // The new filter goes at the end of the list, not at the position of the
                        // removed one.
                        currentMenuFilters.Add(new StartWithNumberFilter());
                    }
                    // Only changed menus are re-serialized, so the others keep their stored string
                    // exactly as it was.
                    menu.Filters = Filter.Serialize(currentMenuFilters.ToArray());                
                }
            }
            Repository.SaveChanges();
        }
    }
}
