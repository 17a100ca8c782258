/*
 * Migration step for database version 4 that adds the deleted-media table and clears the disabled
 * flag on every existing item before saving.
 */
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration 
{
    public class MigrationToV04 : MigrationTask
    {
        public override bool SetVersion { get { return true; } }
        public override int DbVersion { get { return 4; } }

        protected override void DoWork()
        {
            // delete part.
            CreateTable<DeletedMedia>();
            foreach (var item in Repository.Entities.Items)
            {
                item.IsDisabled = false;
            }

            Repository.SaveChanges();
        }
    }
}
