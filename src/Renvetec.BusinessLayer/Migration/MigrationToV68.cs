/*
 * Calls CreateTable<Item>() and saves, with no row changes. MigrationToV74 and MigrationToV75 call
 * CreateTable<Item>() again.
 */
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    /// <summary>
    /// Updates tables with new version
    /// </summary>
    public class MigrationToV68 : MigrationTask
    {

        public override int DbVersion
        {
            get { return 68; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            CreateTable<Item>();            
            Repository.SaveChanges();            
        }
    }
}
