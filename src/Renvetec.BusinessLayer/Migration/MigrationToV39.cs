/*
 * After CreateTable for Category, sets each stored category's TheTvdbRef from the legacy category
 * of the same name and saves. Unlike version 32, it creates no missing categories.
 */
using System.Linq;
using Renvetec.Common.Categories;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV39 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 39; }
        }

        public override bool SetVersion { get { return true; } }

        protected override void DoWork()
        {
            CreateTable<Category>();
            Repository.SaveChanges();

            var legacyCategories = LegacyCategory.GetCategories();
            var categories = Repository.Entities.Categories.ToArray();
            foreach (var cat in categories)
            {
                // Without a same-named legacy entry, the field gets FirstOrDefault's default,
                // which overwrites any earlier value.
                cat.TheTvdbRef = legacyCategories.Where(lc => lc.Name == cat.Name).Select(lc => lc.TheTvdbRef).FirstOrDefault();
            }
            Repository.SaveChanges();
        }
    }
}
