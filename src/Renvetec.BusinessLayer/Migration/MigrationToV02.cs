/*
 * Migration step for database version 2 that turns on two settings and saves them.
 */
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV02 : MigrationTask
    {
        public override bool SetVersion { get { return true; } }
        public override int DbVersion { get { return 2; } }

        protected override void DoWork()
        {
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.DROPBOX_ENABLED, true);
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.RENVETEC_VIDEO_PATH, true);
            Repository.SaveChanges();          
        }
    }
}
