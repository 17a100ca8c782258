/*
 * Turns on the IsExactNameMatchEnabled setting by storing true, then saves.
 */
using Renvetec.Common;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV36 : MigrationTask
    {
        public override int DbVersion => 36;

        public override bool SetVersion => true;

        protected override void DoWork()
        {
            Repository.SettingsRepository.SetDictValue(Common.Database.DatabaseParameters.IsExactNameMatchEnabled, true);
            Repository.SaveChanges();
        }
    }
}
