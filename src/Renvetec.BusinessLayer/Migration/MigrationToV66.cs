/*
 * Stores true under DatabaseParameters.ResetOnRescan and saves. Unlike the other tasks here,
 * SetVersion is declared before DbVersion, and that member order has no effect on the overrides.
 */
using Renvetec.Models;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV66 : MigrationTask
    {

        public override bool SetVersion
        {
            get { return true; }
        }

        public override int DbVersion
        {
            get { return 66; }
        }


        protected override void DoWork()
        {
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.ResetOnRescan, true);
            Repository.SaveChanges();
        }
    }
}
