/*
 * Calls CreateTable<TrueMediaInfo>() and saves, touching no rows. MigrationToV69 calls CreateTable
 * for this type again before it rewrites TrueVideoDefinition values.
 */
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV65 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 65; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            CreateTable<TrueMediaInfo>();
            Repository.SaveChanges();
        }
    }
}
