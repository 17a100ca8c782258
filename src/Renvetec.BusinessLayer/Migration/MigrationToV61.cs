/*
 * Sets both DatabaseParameters.LanguageScan and DatabaseParameters.LanguageChoosen to the string
 * "None" and writes both in a single SaveChanges call.
 */
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV61 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 61; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.LanguageScan, "None");
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.LanguageChoosen, "None");
            Repository.SaveChanges();
        }
    }
}
