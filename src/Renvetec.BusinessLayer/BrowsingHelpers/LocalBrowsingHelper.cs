/*
 * Lists the disk shares of an SMB host and checks a user's credentials against a host. Both do
 * their share listing inside an ImpersonateUser scope, which is disposed when done. GetSmbShares
 * throws UnauthorizedAccessException when the listing fails, and otherwise returns one Share-typed
 * FolderInfo per visible disk share. TestCredential runs on the thread pool and returns false
 * instead of throwing.
 */
using System.Linq;
using System.Threading.Tasks;
using Renvetec.Api.Common.Results;
using Renvetec.Framework;

namespace Renvetec.BusinessLayer.BrowsingHelpers
{
    /// <summary>
    /// Browses the SMB shares of the network with the credentials of the user (smbclient through ShareCollection)
    /// </summary>
    public class LocalBrowsingHelper : IBrowsingHelper
    {
        private const int NewCredentials = 9;

        public FolderInfo[] GetSmbShares(string path, string username, string password, string workgroup)
        {
            using (new ImpersonateUser(username, workgroup, password, NewCredentials))
            {
                // The child path keeps the separator style of the input, so \\nas gives
                // \\nas\Movies and //nas gives //nas/Movies.
                var separator = path.Contains(@"\") ? @"\" : "/";
                var shares = ShareCollection.GetShares(path);
                if (shares.GetResultat() != ShareCollection.ShareAccess.Success)
                    throw new System.UnauthorizedAccessException(string.Format("Impossible de lister les partages de {0} : {1}", path, shares.GetResultat()));

                // Only disk shares are kept, and names ending in $ are hidden shares and are
                // dropped too. Trailing separators are trimmed before joining, which avoids a
                // doubled separator.
                return shares.Cast<Share>()
                    .Where(k => k.ShareType == ShareType.STYPE_DISKTREE && !k.NetName.EndsWith("$"))
                    .Select(k => FolderInfo.Create(k.NetName, path.TrimEnd('\\', '/') + separator + k.NetName, FolderInfoType.Share))
                    .ToArray();
            }
        }

        public Task<bool> TestCredential(FolderInfo path, string username, string password)
        {
            return Task.Run(() =>
            {
                // Only the host part is tested: \\nas\Movies trims to nas\Movies, splits, and
                // becomes nas.
                var host = path.Path.Trim('\\', '/').Split('\\', '/')[0];
                using (new ImpersonateUser(username, path.Workgroup, password, NewCredentials))
                {
                    return ShareCollection.GetShares(host).GetResultat() == ShareCollection.ShareAccess.Success;
                }
            });
        }
    }
}
