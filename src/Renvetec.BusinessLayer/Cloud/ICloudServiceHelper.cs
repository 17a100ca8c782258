/*
 * Contract for cloud operations: downloading and updating blobs, updating or deleting the local
 * database for user paths, testing storage, giving server attribution text and looking up token
 * details.
 */
using Renvetec.DataAccessLayer.Repositories;
using RenvetecApiCommon = Renvetec.Api.Common;

namespace Renvetec.BusinessLayer.Cloud
{
    public interface ICloudServiceHelper
    {
        string DownloadBlobsAndUpdateThemIfNecessary();

        void UpdateDatabase(UserPaths userPaths);

        void DeleteLocalBase(UserPaths userPaths);

        void TestStorage(RenvetecApiCommon.Results.TestStorageResult testStorageResult);
        string ServerAttribution();

        RenvetecApiCommon.TokenDetails GetTokenDetails(string token);
    }
}
