/*
 * After CreateTable for Category, copies each legacy TmdbRef onto the stored category of the same
 * name. It then creates every legacy category that is not yet stored.
 */
using System.Collections.Generic;
using System.Linq;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV32 : MigrationTask
    {
        public override bool SetVersion { get { return true; } }

        public override int DbVersion => 32;

        protected override void DoWork()
        {
            CreateTable<Category>();
            Repository.SaveChanges();

            var legacyCategories = Common.Categories.LegacyCategory.GetCategories();
            var categories = Repository.Entities.Categories.ToArray();
            foreach (var cat in categories)
            {
                // A stored name with no legacy match gets FirstOrDefault's default value, which
                // overwrites any earlier TmdbRef.
                cat.TmdbRef = legacyCategories.Where(lc => lc.Name == cat.Name).Select(lc => lc.TmdbRef).FirstOrDefault();
            }

            var names = new HashSet<string>(categories.Select(k => k.Name).Distinct());
            // The counter starts at the number of distinct stored names and rises with each
            // created category. With 10 names and 3 missing, the new ones get 10, 11 and 12.
            var nbItems = names.Count;
            foreach(var cat in legacyCategories)
            {
                if (!names.Contains(cat.Name))
                {
                    Repository.CategoryRepository.CreateCategory(cat, nbItems);
                    nbItems++;
                }
            }
            Repository.SaveChanges();
        }

    }
}
