/*
 * Resolves stored media paths on Windows. Removable-storage folders are found by probing each
 * logical drive for a .Renvetec\info.dat file whose StorageId matches. Host-based folders are
 * reached through a NetworkShareAccesser connection that stays open until the returned MountResult
 * is disposed. Paths keep their backslashes, and a UNC path naming a host by address can be
 * rewritten to use its DNS name.
 */
using System;
using System.IO;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Api.Common;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using Folder = Renvetec.Models.Folder;
using System.Net;

namespace Renvetec.BusinessLayer.PathHelpers
{
    public class PcPathHelper : AbstractPathHelper
    {
        public override MountResult Mount(Folder folder)
        {

            NetworkShareAccesser networkShareAccesser = null;

            try
            {
                // Expects folder.Path to start with "\\" followed by folder.Host, since the
                // substring skips exactly that many characters.
                networkShareAccesser = NetworkShareAccesser.AccessByIpOrHostname(folder.Host, folder.UserName, Framework.CryptoHelper.Decrypt(folder.UserPassword, "CRYPTO_KEY_PLACEHOLDER"));
                // Host "nas" and Path "\\nas\video\Films" keep "\video\Films" and prefix it with
                // "\\" and the accesser's RemoteComputerName.
                string mountedPath = @"\\" + networkShareAccesser.RemoteComputerName + folder.Path.Substring((folder.Host.Length + 2));
                if (!DirectoryHelper.CheckReadAccess(mountedPath))
                {
                    throw new Exception("No read/write acces to " + folder.Path);
                }

                return new MountResult
                {
                    OnDispose = networkShareAccesser.Dispose,
                    MountErrorCode = MountErrorCode.Mounted,
                    MountedPath = mountedPath,
                };

            }
            catch (Exception)
            {
                if (networkShareAccesser != null)
                {
                    // On any failure the connection is closed at once, so a Failed result holds
                    // nothing to release.
                    networkShareAccesser.Dispose();
                }
                
                return new MountResult
                {
                    MountErrorCode = MountErrorCode.Failed,
                    MountedPath = null,
                };
            }
        }

        public override string LookForRemovableDevice(string folderPath, Guid storageId)
        {
            string[] logicalDrives = Directory.GetLogicalDrives();

            foreach (String drive in logicalDrives)
            {
                try
                {
                    // Drive "E:\" and folder "Movies" give "E:\Movies", checked at
                    // "E:\Movies\.Renvetec\info.dat".
                    string folder = string.Format("{0}{1}", drive, folderPath);
                    string renvetecInfoPath = string.Format(@"{0}\.Renvetec\info.dat", folder);
                    
                    if (File.Exists(renvetecInfoPath))
                    {
                        RenvetecInfo renvetecInfo = ServiceStack.Text.JsonSerializer.DeserializeFromString<RenvetecInfo>(File.ReadAllText(renvetecInfoPath));
                        if (renvetecInfo == null)
                        {
                            // An info file that deserializes to null ends the whole search with
                            // null, without trying later drives.
                            return null;
                        }
                        if (storageId == renvetecInfo.StorageId)
                        {
                            return folder;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return null;
        }
        /// <summary>
        /// Same flow as the other platforms; separators stay as stored because the results are
        /// Windows paths.
        /// </summary>
        public override MountResult GetContextualMediaPath(string databasePath, Repository repository)
        {
            MountResult mountResult = new MountResult
            {
                MountErrorCode = MountErrorCode.Failed,
                MountedPath = null,
            };

            Folder folder = GetFolderFromDatabasePath(databasePath,repository);
            if (folder == null)
            {
                return mountResult;
            }

            mountResult = GetContextualFolderPath(folder);
            if (mountResult.MountedPath == null)
            {
                return mountResult;
            }

            if (databasePath.StartsWith("<"))
            {
                string[] buf = databasePath.Split(new[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);

                if (buf.Length != 2)
                {
                    mountResult.MountErrorCode = MountErrorCode.Failed;
                    mountResult.MountedPath = null;
                    return mountResult;
                }

                mountResult.MountErrorCode = MountErrorCode.Mounted;
                // Device folder "E:\Movies" and relative part "\Films\a.mkv" give
                // "E:\Movies\Films\a.mkv".
                mountResult.MountedPath = string.Format("{0}{1}", mountResult.MountedPath, buf[1]);

                return mountResult;
            }

            mountResult.MountErrorCode = MountErrorCode.Mounted;
            mountResult.MountedPath = databasePath.Replace(folder.Path, mountResult.MountedPath);
            
            return mountResult;
        }

        public string ConvertPathWithIpToPathWithHostname(string path)
        {
            string[] buf = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (buf.Length != 0)
            {
                IPAddress address;
                if (IPAddress.TryParse(buf[0], out address))
                {
                    string hostName = GetHostName(buf[0]);
                    if (hostName != null)
                    {
                        path = @"\\" + hostName;
                        if (buf.Length > 1)
                        {
                            // Segments are rejoined with single backslashes, so any empty segments
                            // dropped by the split are not restored.
                            path = path + @"\" + string.Join(@"\", buf, 1, buf.Length - 1);
                        }
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// Reverse DNS lookup of an address; any lookup failure gives null.
        /// </summary>
        public static string GetHostName(string ipAddress)
        {
            try
            {
                return System.Net.Dns.GetHostEntry(ipAddress).HostName;
            }
            catch (Exception)
            {
            }

            return null;
        }
    }
}
