/*
 * Migration to database version 14, with SetVersion true, that calls CreateTable for RecurringTask
 * and then commits with SaveChanges.
 */
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV14 : MigrationTask
    {
        public override bool SetVersion
        {
            get { return true; }
        }

        public override int DbVersion
        {
            get { return 14; }
        }

        protected override void DoWork()
        {

            CreateTable<RecurringTask>();
            Repository.SaveChanges();
        }
    }
}
