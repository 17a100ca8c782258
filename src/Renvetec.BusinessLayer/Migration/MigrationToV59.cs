/*
 * Declares version 59 with SetVersion true and a DoWork that makes no data or schema changes.
 */
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV59 : MigrationTask
    {

        public override int DbVersion
        {
            get { return 59; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
                            
        }
    }
}
