/*
 * Calls CreateTable<MediaScasError>(), empties that table with DeleteAllMediaScasError and saves,
 * so the stored MediaScasError rows are cleared at this version.
 */
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV56 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 56; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            CreateTable<MediaScasError>();
            Repository.MediaScasErrorRepository.DeleteAllMediaScasError();
            Repository.SaveChanges();
        }
    }
}
