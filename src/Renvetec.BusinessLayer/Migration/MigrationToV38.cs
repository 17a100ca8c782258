/*
 * Migration to database version 38, declared internal and with SetVersion true, that calls
 * CreateTable for Video and then commits with SaveChanges.
 */
using Renvetec.Api.Common;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration
{
    internal class MigrationToV38 : MigrationTask
    {
        public override int DbVersion => 38;

        public override bool SetVersion => true;

        protected override void DoWork()
        {
            // Columns of the videos that the scan writes
            CreateTable<Video>();
            Repository.SaveChanges();
        }
    }
}
