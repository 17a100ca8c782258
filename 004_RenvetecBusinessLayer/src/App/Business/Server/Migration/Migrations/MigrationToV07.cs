using Renvetec.BusinessLayer.Tasks.Scanning;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.DataAccessLayer.Tasks;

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
