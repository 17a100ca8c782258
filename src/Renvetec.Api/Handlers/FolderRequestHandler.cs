/*
 * Answers folder-browse requests. A null path yields the list of network computers plus this
 * machine. A bare "\\host" path yields that host's disk shares, plus its drives when the host is
 * this machine. Any other path yields its visible subdirectories. GetFolder picks the branch and
 * turns failures into error codes on the result, while each private helper builds a FolderInfo
 * array. The device list is held in a static field, so it is computed once and shared by every
 * handler instance for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer;
using Renvetec.Framework;
using Microsoft.Practices.ServiceLocation;
using System.IO;
using ServiceStack.Logging;
using Renvetec.Api.Common.UdpMessage;

namespace Renvetec.Api.Handlers
{
    public class FolderRequestHandler
    {
        /// <summary>
        /// Device list filled by the first null-path request; being static it is shared across
        /// instances and never refreshed afterwards.
        /// </summary>
        private static FolderInfo[] _deviceInCache;

        public async Task<FoldersResult> GetFolder(FoldersRequest foldersRequest)
        {
            var foldersResult = new FoldersResult();

            try
            {
                // On the Oneos runtime browsing is disabled: an empty list comes back with no
                // error code set.
                if (RenvetecController.ServerRuntimeType == ServerRuntimeType.Oneos)
                {
                    foldersResult.Folders = new FolderInfo[0];
                    return foldersResult;
                }

                if (foldersRequest.Path == null)
                {
                    foldersResult.Folders = await GetDevicesAsync();
                    return foldersResult;
                }
                // A path starting with "\\" that holds exactly two backslashes is a bare host such
                // as "\\NAS"; "\\NAS\media" has three and falls through to the local-folder
                // branch.
                if (foldersRequest.Path.StartsWith(@"\\") && foldersRequest.Path.Count(k => k == '\\') == 2)//ip
                {
                    var tmpFolder = new List<FolderInfo>();
                    // Exact, case-sensitive comparison, so local drives are added only when the
                    // host is spelled exactly as Environment.MachineName reports it.
                    if((foldersRequest.Path == @"\\" + Environment.MachineName))
                        tmpFolder.AddRange(GetDrives().ToList());
                    ShareCollection.ShareAccess shareAccess;
                    tmpFolder.AddRange(GetSharedFolders(foldersRequest.Path, out shareAccess));
                    // A rights failure still returns whatever folders were collected, with the
                    // error code set alongside them.
                    if (shareAccess == ShareCollection.ShareAccess.Erreur_Droit_Acces)
                        foldersResult.ErrorCode = ErrorCode.BrowseErrorAccessRight;
                    foldersResult.Folders = tmpFolder.ToArray();
                    return foldersResult;
                }
                foldersResult.Folders = GetLocalFolders(foldersRequest.Path);
            }
            catch (Exception error)
            {
                // Any failure is logged and reported as ServerError; Folders keeps whatever had
                // been assigned before the throw, possibly null.
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", error);
                foldersResult.ErrorCode = ErrorCode.ServerError;
            }

            return foldersResult;
        }


        private static FolderInfo[] GetSharedFolders(string computerName, out ShareCollection.ShareAccess error)
        {
            // The joining separator follows the host string, so "\\NAS" gives "\\NAS\media" while
            // "NAS" would give "NAS/media".
            var separator = "/";
            if (computerName.Contains(@"\"))
                separator = @"\";

            // Stays Success when GetShares returns null, in which case an empty array is returned.
            error = ShareCollection.ShareAccess.Success;
            var shares = ShareCollection.GetShares(computerName);
            if (shares != null)
            {
                // Keeps only disk shares and drops names ending in "$", the Windows convention for
                // administrative shares such as "C$".
                var filesFolder = shares.Cast<Share>().Where(k => k.ShareType == ShareType.STYPE_DISKTREE && !k.NetName.EndsWith("$")).Select(k => k.NetName).ToArray();
                error = shares.GetResultat();
                return filesFolder.Select(folder => FolderInfo.Create(folder, computerName + separator + folder, FolderInfoType.Share)).ToArray();
            }
            return new FolderInfo[0];
        }

        private FolderInfo[] GetLocalFolders(String path)
        {

            var folders = new List<FolderInfo>();


            // A bare drive such as "D:" becomes "D:\" so its root is listed rather than the
            // drive's current directory.
            if (path.EndsWith(":"))
                path = path + Path.DirectorySeparatorChar.ToString();


            var directories = DirectoryHelper.EnumerateDirectories(path);
            foreach (var directory in directories)
            {
                var attributes = File.GetAttributes(directory);

                if ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    continue;

                // FileInfo is used only to take the last path segment as the display name.
                var folderInfo = new FileInfo(directory);

                folders.Add(FolderInfo.Create(folderInfo.Name, directory, FolderInfoType.Folder));
            }
            return folders.ToArray();
        }

        private async Task<FolderInfo[]> GetDevicesAsync()
        {

            var request = Task.Run(() => GetDevices());

            // Once the cache is set it is returned directly, and later enumeration results are
            // never stored.
            if (_deviceInCache != null)
                return _deviceInCache;

            _deviceInCache = await request;

            return _deviceInCache;
        }

        private FolderInfo[] GetDevices()
        {
            var devicesNames = new List<string>(DirectoryHelper.EnumerablesComputers());
            // Case-sensitive check; this machine is appended when the network enumeration does not
            // already list it.
            if (!devicesNames.Contains(Environment.MachineName))
                devicesNames.Add(Environment.MachineName);

            var devices = new List<FolderInfo>();

            for (int i = 0; i < devicesNames.Count(); i++)
            {
                var device = devicesNames[i];
                if (device == null)
                    continue;

                // Each name is cut to its first segment and prefixed with "\\", giving the
                // bare-host path that GetFolder's share branch expects.
                var trimDevice = SplitAndTrim(device);

                devices.Add(FolderInfo.Create(trimDevice, @"\\" + trimDevice, FolderInfoType.Device));
            }
            return devices.ToArray();
        }

        private FolderInfo[] GetDrives()
        {
            try
            {
                DriveInfo[] devices = DirectoryHelper.GetDrives();
                var devicesTrim = new List<string>();
                for (int i = 0; i < devices.Length; i++)
                {
                    if (devices[i] == null)
                        continue;
                    // DriveInfo.ToString yields the drive name such as "C:\", which SplitAndTrim
                    // leaves unchanged; Distinct then drops repeated names.
                    devicesTrim.Add(SplitAndTrim(devices[i].ToString()));
                }
                return devicesTrim.Distinct().Select(k => FolderInfo.Create(k, k, FolderInfoType.LocalDrives)).ToArray();
            }
            catch (Exception error)
            {
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", error);
                // Failures are logged and yield no drives, so the caller can still return the
                // share listing.
                return new FolderInfo[0];
            }
        }
        /// <summary>
        /// Get only the root directory
        /// </summary>

        private string SplitAndTrim(string text)
        {
            if (text == null)
                return null;
            // Example: "\\SRV\share" splits to ["SRV","share"]; "SRV" is found at index 2, so
            // "\\SRV" is returned. "C:\" splits to a single entry and comes back unchanged, as
            // does any text without separators.
            var textSplit = text.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (textSplit.Length > 1)
            {
                int index = text.IndexOf(textSplit[0], StringComparison.Ordinal);
                return text.Substring(0, index + textSplit[0].Length);
            }
            return text;
        }
    }
}
