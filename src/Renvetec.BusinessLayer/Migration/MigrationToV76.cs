/*
 * Appends a Trinnov module after the last existing module. The last module position is read, cast
 * to short and incremented, then passed by ref with false to CreateTrinnovModule, and the change
 * is saved.
 */
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV76 : MigrationTask
    {

        public override int DbVersion
        {
            get { return 76; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            short lastModulePosition = (short)Repository.ModuleRepository.GetLastModulePosition();
            // Incrementing first hands the new module the slot after the current last, for example
            // 7 when the last is 6.
            lastModulePosition++;
            Repository.ModuleRepository.CreateTrinnovModule(ref lastModulePosition,false);
            Repository.SaveChanges();
        }
    }
}
