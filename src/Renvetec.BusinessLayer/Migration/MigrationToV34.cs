/*
 * Rewrites the serialized filters of every menu whose Filters is not null. A list whose first
 * filter is an Item filter gains an IsEnabledFilter and a ParentalFilter where absent. A list
 * starting with a Category filter loses one of each. Each list is serialized back into its menu,
 * and one SaveChanges writes them all.
 */
using System.Collections.Generic;
using System.Linq;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV34 : MigrationTask
    {
        public override int DbVersion=> 34;

        public override bool SetVersion=> true;

        protected override void DoWork()
        {
            // create new table Menus
            CreateTable<Menu>();

            var menuList = Repository.Entities.Menus.Where(menu => menu.Filters != null).ToList();
            foreach (var menu in menuList)
            {
                var filters = Filter.Deserialize(menu.Filters).ToList();
                // The first filter decides the branch, so the list must hold at least one entry;
                // an empty list makes filters[0] throw. Lists starting with neither kind are
                // re-serialized without edits.
                if (filters[0] is Filter<Item>)
                {
                    if (!filters.OfType<IsEnabledFilter>().Any())
                    {
                        filters.Add(new IsEnabledFilter());
                    }

                    if (!filters.OfType<ParentalFilter>().Any())
                    {
                        filters.Add(new ParentalFilter());
                    }
                }
                else if (filters[0] is Filter<Category>)
                {
                    if (filters.OfType<IsEnabledFilter>().Any())
                    {
                        // Remove drops only the first IsEnabledFilter, so a list holding two keeps
                        // the second.
                        filters.Remove(filters.OfType<IsEnabledFilter>().FirstOrDefault());
                    }

                    if (filters.OfType<ParentalFilter>().Any())
                    {
                        filters.Remove(filters.OfType<ParentalFilter>().FirstOrDefault());
                    }
                }

                string serializedFilters = Filter.Serialize(filters.ToArray());

                menu.Filters = serializedFilters;
            }

            Repository.SaveChanges();
        }
    }
}
