/*
 * Stores false under DatabaseParameters.ActorVideoMenuAllVideosEnable and saves, replacing the
 * true that MigrationToV60 writes to the same key.
 */
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV73 : MigrationTask
    {

        public override int DbVersion
        {
            get { return 73; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {            
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.ActorVideoMenuAllVideosEnable, false);
            Repository.SaveChanges();
        }
    }
}
