/*
 * Migration step that reports database version 7, returns true from SetVersion, and does its work
 * through the base helper AlterTableCreateIndexColumn with index ItemTypeIndex, table Items and
 * column Type.
 */
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV07 : MigrationTask
    {
        public override bool SetVersion
        {
            get { return true; }
        }

        public override int DbVersion
        {
            get { return 7; }
        }

        protected override void DoWork()
        {
            AlterTableCreateIndexColumn("ItemTypeIndex", "Items", "Type");
        }
    }
}
