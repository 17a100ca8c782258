/*
 * Stores true for the TreeViewOptimization setting through the settings repository, then saves.
 */
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV50 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 50; }
        }

        public override bool SetVersion { get { return true; } }

        protected override void DoWork()
        {
            // enable tree view optimization
            Repository.SettingsRepository.SetDictValue(Common.Database.DatabaseParameters.TreeViewOptimization, true);
            Repository.SaveChanges();
        }
    }
}
