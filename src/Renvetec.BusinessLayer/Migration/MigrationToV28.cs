/*
 * Repeats the version 27 step: CreateTable for the Video model, followed by SaveChanges.
 */
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    internal class MigrationToV28 : MigrationTask
    {
        public override bool SetVersion
        {
            get { return true; }
        }

        public override int DbVersion
        {
            get { return 28; }
        }

        protected override void DoWork()
        {
            // Add Video table
            CreateTable<Video>();
            Repository.SaveChanges();
        }
    }
}
