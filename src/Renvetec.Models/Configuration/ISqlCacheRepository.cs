/*
 * Contract for the store behind a user's SQL database. In LocalSqlCacheRepository, Init sets the
 * user id and collection that DoWithLease later uses to name its lock.
 */
using System;
using System.IO;

namespace Renvetec.Models.Configuration
{
    public interface ISqlCacheRepository
    {
        void Init(Guid userId, string collection);

        /// <param name="preExist">If preExist, updated tables only shouldn't be cleared.</param>
        /// <param name="processSql">Process sql and version</param>
        void GetSql(bool preExist, string lastSync, Action<string[], string> processSql);

        /// <summary>
        /// Takes a batch of Change rows and returns a string; the local implementation returns
        /// null.
        /// </summary>
        string SaveSqlTransaction(Change[] toArray);
        MemoryStream LegacyDownloadBlob();
        /// <summary>
        /// In LocalSqlCacheRepository, returns the result of trying to run the action under a write
        /// lock named from container, user and collection.
        /// </summary>
        bool DoWithLease(Action action, string container);
        bool NeedUpdate { get; }
        bool IsCloud { get; }
        string GetMachineName();
        void DeleteWorkerDatabase(string path);
        DateTime? GetLocalDatabaseCreationDate(string databasePath);
        DateTime? GetDatabaseDateLastModification();
    }
}
