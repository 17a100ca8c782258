/*
 * Calls CreateTable for the Item model and saves.
 */
using Renvetec.Common;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;
using ItemType = Renvetec.Models.Common.ItemType;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV47 : MigrationTask
    {
        public override int DbVersion => 47;

        public override bool SetVersion => true;

        protected override void DoWork()
        {
            CreateTable<Item>();
            Repository.SaveChanges();
        }

    }
}
