/*
 * Stores true under DatabaseParameters.ActorVideoMenuAllVideosEnable and saves. MigrationToV73
 * writes false to the same key.
 */
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV60 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 60; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.ActorVideoMenuAllVideosEnable, true);
            Repository.SaveChanges();
        }
    }
}
