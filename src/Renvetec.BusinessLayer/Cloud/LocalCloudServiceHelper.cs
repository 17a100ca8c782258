/*
 * Serves the cloud operations for a server whose collections are local database files.
 * DownloadBlobsAndUpdateThemIfNecessary walks every user id and each of its collections under the
 * data folder. It opens each existing database through UpdateDatabase, then reports the
 * user/collection pairs it handled. Storage tests, server attribution and token details are
 * forwarded to the Renvetec cloud, either through RenvetecClient or through a ServiceStack JSON
 * client pointed at the cloud url.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.Api;
using Renvetec.Common;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using ServiceStack;
using RenvetecApiCommon = Renvetec.Api.Common;

namespace Renvetec.BusinessLayer.Cloud
{
    /// <summary>
    /// The cloud services of this server: its collections are the databases of its data folder,
    /// the rest is asked to the Renvetec cloud
    /// </summary>
    public class LocalCloudServiceHelper : ICloudServiceHelper
    {
        public string DownloadBlobsAndUpdateThemIfNecessary()
        {
            var updated = new List<string>();
            foreach (var userId in UserPaths.GetIds())
            {
                // A null collection list for a user is treated as empty.
                foreach (var collection in UserPaths.GetCollections(userId) ?? new string[0])
                {
                    var userPaths = new UserPaths(userId, collection);
                    // Collections with no database file are skipped and left out of the returned
                    // report.
                    if (!File.Exists(userPaths.DatabasePath))
                        continue;

                    UpdateDatabase(userPaths);
                    updated.Add(userId + "/" + collection);
                }
            }
            // Report example: Collections mises à jour : id/coll1, id/coll2. When nothing matched,
            // the list part is empty.
            return string.Format("Collections mises à jour : {0}", string.Join(", ", updated));
        }

        public void UpdateDatabase(UserPaths userPaths)
        {
            // The repository is only opened with lockedMigration set and disposed after logging
            // its item count. No other change to the database is made here.
            using (var repository = new Repository(userPaths, lockedMigration: true))
            {
                LogFormater.LogMessage(LogType.Info, userPaths.UserId.ToString(), userPaths.Collection, null,
                    new List<string> { string.Format("Base de données à jour : {0} éléments", repository.Entities.Items.Count()) });
            }
        }

        public void DeleteLocalBase(UserPaths userPaths)
        {
            if (File.Exists(userPaths.DatabasePath))
                File.Delete(userPaths.DatabasePath);
        }

        public void TestStorage(TestStorageResult testStorageResult)
        {
            // Copies the cloud's error code, exception and steps into the caller's own result
            // object rather than returning a new one.
            var cloudResult = new RenvetecClient().TestStorage();
            testStorageResult.ErrorCode = cloudResult.ErrorCode;
            testStorageResult.Exception = cloudResult.Exception;
            testStorageResult.Steps = cloudResult.Steps;
        }

        public string ServerAttribution()
        {
            return new RenvetecClient().GetCloudUrl();
        }

        public RenvetecApiCommon.TokenDetails GetTokenDetails(string token)
        {
            using (var client = new JsonServiceClient(new RenvetecClient().GetCloudUrl()))
            {
                // The query uses the admin API key. A null result gives null TokenDetails instead
                // of an exception.
                var result = client.Get<GetTokenDetailsMonitoringResult>(new GetTokenDetailsMonitoringRequest { ApiKey = ApiKeys.Admin, Token = token });
                return result?.TokenDetails;
            }
        }
    }
}
