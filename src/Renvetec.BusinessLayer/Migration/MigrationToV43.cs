/*
 * Calls CreateTable for the Video model and saves.
 */
using Renvetec.Common;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV43 : MigrationTask
    {
        public override int DbVersion => 43;

        public override bool SetVersion => true;

        protected override void DoWork()
        {
            CreateTable<Video>();

            Repository.SaveChanges();
        }

    }
}
