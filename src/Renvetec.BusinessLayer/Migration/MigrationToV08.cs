/*
 * Migration step for database version 8 with SetVersion true, whose only work calls the base
 * helper AlterTableCreateIndexColumn to add index VideoPathIndex on the Path column of Videos.
 */
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV08 : MigrationTask
    {
        public override bool SetVersion
        {
            get { return true; }
        }

        public override int DbVersion
        {
            get { return 8; }
        }

        protected override void DoWork()
        {
            AlterTableCreateIndexColumn("VideoPathIndex", "Videos", "Path");
        }
    }
}
