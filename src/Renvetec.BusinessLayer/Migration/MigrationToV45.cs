/*
 * Encrypts each folder's stored password with CryptoHelper.Encrypt and a fixed key string, turns
 * empty passwords into null, then saves.
 */
using Renvetec.Common.Const;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Framework;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV45 : MigrationTask
    {
        public override int DbVersion => 45;

        public override bool SetVersion => true;

        protected override void DoWork()
        {

            foreach(var folder in Repository.Entities.Folders)
            {
                // Null and empty passwords become null without being encrypted, so only non-empty
                // values are replaced by their encrypted form.
                if (string.IsNullOrEmpty(folder.UserPassword))
                    folder.UserPassword = null;
                else
                    folder.UserPassword = CryptoHelper.Encrypt(folder.UserPassword, "ENCRYPTION_KEY_PLACEHOLDER");
            }

            Repository.SaveChanges();
        }
    }
}
