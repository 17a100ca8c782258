/*
 * Local, non-cloud ISqlCacheRepository in which most members do nothing and return null, false or
 * nothing, so sync, save and blob calls have no effect. DoWithLease is the member that acts: it
 * runs an action under a process-wide write lock whose name combines the container with the user
 * and collection set by Init. GetMachineName returns the current machine name, and NeedUpdate and
 * IsCloud are both false.
 */
using System.Configuration;
using System;
using System.IO;
using Renvetec.Framework;
using Renvetec.Framework.NamedLocker;
using ServiceStack;

namespace Renvetec.Models.Configuration
{
    public class LocalSqlCacheRepository : ISqlCacheRepository
    {
        private Guid _userId;
        private string _collection;


        /// <summary>
        /// Call before DoWithLease, since the lock key is built from these two fields.
        /// </summary>
        public void Init(Guid userId, string collection)
        {
            _userId = userId;
            _collection = collection;
        }

        public void GetSql(bool preExist, string lastSync, Action<string[], string> processSql)
        {
          
        }

        public string SaveSqlTransaction(Change[] changes)
        {
            return null;
        }

        public MemoryStream DownloadBlob()
        {
            return null;
        }

        public Uri UploadDatabaseBlob(byte[] database)
        {
            return null;
        }

        public MemoryStream LegacyDownloadBlob()
        {
            return null;
        }

        public bool IsDatabaseExist()
        {
            return false;
        }

        public void ResetTable()
        {
        }

        /// <summary>
        /// Static, so every instance in the process shares one set of named locks; two instances
        /// with the same container, user and collection exclude each other.
        /// </summary>
        static readonly NamedReaderWriterLocker NamedRwlocker = new NamedReaderWriterLocker();
        public bool DoWithLease(Action action, string container)
        {
            // For container "db" and collection "movies" the key is "db-" then the user Guid then
            // "-movies".
            string key = $"{container}-{_userId}-{_collection}";
            // Passes through the boolean that TryRunWithWriteLock returns.
            return NamedRwlocker.TryRunWithWriteLock(key, action);
        }
        public bool NeedUpdate { get { return false; } }
        public bool IsCloud { get { return false; } }
        public string GetMachineName()
        {
            return Environment.MachineName;
        }

        public void DeleteWorkerDatabase(string databasepath)
        {
        }

        public DateTime? GetLocalDatabaseCreationDate(string databasePath)
        {
            return null;
        }
        public DateTime? GetDatabaseDateLastModification()
        {
            return null;
        }
    }
}
