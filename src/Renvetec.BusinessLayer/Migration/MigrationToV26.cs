/*
 * Sets the FullRescanNeeded setting to true through the settings repository and saves it, so the
 * stored flag requests a full rescan.
 */
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV26 : MigrationTask
    {
        public override bool SetVersion
        {
            get { return true; }
        }

        public override int DbVersion
        {
            get { return 26; }
        }

        protected override void DoWork()
        {
            //Settings DB
            //request a full rescan
            Repository.SettingsRepository.SetDictValue(Renvetec.Common.Database.DatabaseParameters.FullRescanNeeded, true);

            Repository.SaveChanges();
        }
    }
}
