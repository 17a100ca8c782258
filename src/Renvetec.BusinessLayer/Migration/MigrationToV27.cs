/*
 * Calls CreateTable for the Video model and then SaveChanges. Version 28 repeats these same two
 * calls.
 */
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV27 : MigrationTask
    {
        public override bool SetVersion
        {
            get { return true; }
        }

        public override int DbVersion
        {
            get { return 27; }
        }

        protected override void DoWork()
        {
            // Add Video table
            CreateTable<Video>();
            Repository.SaveChanges();
        }
    }
}
