/*
 * Calls CreateTable<Video>() and saves with no row changes. MigrationToV69 made the same
 * CreateTable call for Video.
 */
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    /// <summary>
    /// Updates tables with new version
    /// </summary>
    public class MigrationToV72 : MigrationTask
    {

        public override int DbVersion
        {
            get { return 72; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            CreateTable<Video>();
            Repository.SaveChanges();
        }
    }
}
