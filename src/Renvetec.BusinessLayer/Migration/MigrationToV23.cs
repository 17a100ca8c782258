/*
 * Calls CreateTable for the Category model, then deletes the categories named "Category.Other" and
 * "Category.3D" through the category repository.
 */
using Renvetec.Common.Categories;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV23 : MigrationTask
    {
        public override bool SetVersion { get { return true; } }

        public override int DbVersion
        {
            get { return 23; }
        }

        protected override void DoWork()
        {
            CreateTable<Category>();
            Repository.CategoryRepository.DeleteCategorie("Category.Other");
            Repository.CategoryRepository.DeleteCategorie("Category.3D");
        }
    }
}
