/*
 * Lists the SMB shares at a path for given credentials and workgroup, and asynchronously tests
 * credentials against a folder.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common.Results;

namespace Renvetec.BusinessLayer.BrowsingHelpers
{
    public interface IBrowsingHelper
    {
        FolderInfo[] GetSmbShares(string path, string username, string password, string workgroup);
        Task<bool> TestCredential(FolderInfo path, string username, string password);
    }
}
