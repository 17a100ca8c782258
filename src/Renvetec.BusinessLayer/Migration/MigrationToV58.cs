/*
 * Runs a raw SQL DELETE that removes every row from the DeletedMedias table, then calls
 * SaveChanges.
 */
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV58 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 58; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {            
            LaunchSqlRequest("DELETE FROM DeletedMedias;");
            Repository.SaveChanges();
        }
    }
}
