/*
 * Calls CreateTable for the Folder model and saves the result.
 */
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV30 : MigrationTask
    {
        public override bool SetVersion
        {
            get { return true; }
        }

        public override int DbVersion
        {
            get { return 30; }
        }

        protected override void DoWork()
        {
            CreateTable<Folder>();
            Repository.SaveChanges();
        }
    }
}
