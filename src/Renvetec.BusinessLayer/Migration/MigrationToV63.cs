/*
 * Writes the integer 5 under DatabaseParameters.ExpirationCacheTimeStamp and saves.
 */
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    /// <summary>
    /// Fixe default value to 5 minutes for cache timeout
    /// </summary>
    class MigrationToV63 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 63; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            // The cast only restates the literal's type, so the value reaches SetDictValue as an
            // int, whereas other tasks pass bool or string values.
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.ExpirationCacheTimeStamp, (int)5);
            Repository.SaveChanges();
        }
    }
}
