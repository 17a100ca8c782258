/*
 * Migration to database version 17 that calls CreateTable for Folder and saves. It then moves a
 * folder's Domain value into Host wherever Host is still empty, and saves again.
 */
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV17 : MigrationTask
    {
        public override bool SetVersion
        {
            get { return true; }
        }

        public override int DbVersion
        {
            get { return 17; }
        }

        protected override void DoWork()
        {
            CreateTable<Renvetec.Models.Folder>();
            Repository.SaveChanges();

            foreach (var folder in Repository.Entities.Folders)
            {
                // Only folders with a Domain and no Host change. For example, Domain "nas" with
                // Host null becomes Host "nas" with Domain null. Folders that already have a Host
                // keep both values untouched.
                if (folder.Domain != null && folder.Host == null)
                {
                    folder.Host = folder.Domain;
                    folder.Domain = null;
                }
            }

            Repository.SaveChanges();
        }
    }
}
