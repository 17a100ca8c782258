/*
 * Renames the category stored as "Category.3D" to "Category._3D". Only the first matching row is
 * changed.
 */
using System.Linq;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV24 : MigrationTask
    {
        public override bool SetVersion { get { return true; } }

        public override int DbVersion
        {
            get { return 24; }
        }

        protected override void DoWork()
        {
            //Rename 3D to _3D to sort in Category page
            Category oldCat = Repository.Entities
                     .Categories
                     .Where(cat => cat.Name == "Category.3D")
                     .FirstOrDefault();

            // When no category has the old name, the step changes nothing and skips SaveChanges,
            // so such a database is left untouched.
            if (oldCat != null)
            {
                //modify category
                oldCat.Name = "Category._3D";

                //save modifications
                Repository.SaveChanges();
            }
        }
    }
}
