/*
 * Calls CreateTable for the Scraper model and saves.
 */
using Renvetec.Common;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV51 : MigrationTask
    {
        public override int DbVersion => 51;

        public override bool SetVersion => true;

        protected override void DoWork()
        {
            CreateTable<Scraper>();

            Repository.SaveChanges();
        }
    }
}
