/*
 * Migration to database version 9 that first calls CreateTable for Item. It then rebuilds the
 * categories of every music item through SetCategoriesFromChilds, and one final SaveChanges
 * commits all of those updates together.
 */
using System.Linq;
using Renvetec.Api.Common;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;
using ItemType = Renvetec.Models.Common.ItemType;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV09 : MigrationTask
    {
        public override bool SetVersion
        {
            get { return true; }
        }

        public override int DbVersion
        {
            get { return 9; }
        }

        protected override void DoWork()
        {
            CreateTable<Item>();

            // ToArray loads every music item before the loop starts, so the category updates run
            // over a fixed list and not over an open query.
            foreach (var item in Repository.Entities.Items
                .Where(i => i.Type == ItemType.Music)
                .ToArray())
            {
                Repository.CategoryRepository.SetCategoriesFromChilds(item);
            }

            Repository.SaveChanges();
        }
    }
}
