/*
 * Stores an empty folder UserName or UserPassword as null and leaves non-empty values as they are.
 */
using System;
using System.Linq;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV42 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 42; }
        }

        public override bool SetVersion { get { return true; } }

        protected override void DoWork()
        {
            // Remove empty user name and password
            foreach(var folder in Repository.Entities.Folders.ToArray())
            {
                // IsNullOrEmpty also matches null, so a null field is just set to null again. The
                // two fields are checked independently.
                if (String.IsNullOrEmpty(folder.UserName))
                    folder.UserName = null;
                if (String.IsNullOrEmpty(folder.UserPassword))
                    folder.UserPassword = null;
            }

            Repository.SaveChanges();
        }
    }
}
