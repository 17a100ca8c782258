/*
 * Resolves stored media paths on macOS. Removable-storage folders are found by scanning each
 * volume under /Volumes for a .Renvetec/info.dat file whose StorageId matches. Host-based folders
 * are mounted below UserPaths.MountTarget through OSXSystemCallsHelper, using the decrypted
 * password. GetContextualMediaPath joins the resolved location with the stored relative path in
 * forward-slash form. UnmountPath maps a /Volumes path to the filesystem name that df reports for
 * it.
 */
using ServiceStack.Logging;
using Microsoft.Practices.ServiceLocation;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using Renvetec.Api.Common;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using Folder = Renvetec.Models.Folder;
using Directory = System.IO.Directory;

namespace Renvetec.BusinessLayer.PathHelpers
{
    public class OsxPathHelper : AbstractPathHelper
    {
        public override MountResult Mount(Folder folder)
        {
            // A null result from MountVolume, including any failure inside it, becomes a Failed
            // result.
            string mountedPath = MountVolume(folder.Path, folder.UserName,Renvetec.Framework.CryptoHelper.Decrypt(folder.UserPassword, "CRYPTO_KEY_PLACEHOLDER"));
            if (mountedPath != null)
            {
                return new MountResult
                {
                    MountedPath = mountedPath,
                    MountErrorCode = MountErrorCode.Mounted,
                };
            }

            return new MountResult
            {
                MountErrorCode = MountErrorCode.Failed,
                MountedPath = null,
            };
        }

        public override string LookForRemovableDevice(string folderPath, Guid storageId)
        {
            // Folder "Movies" on volume "/Volumes/Disk" is checked at
            // "/Volumes/Disk/Movies/.Renvetec/info.dat".
            folderPath = folderPath.Replace("\\", "/");
            foreach (string storagePath in GetVolumesStorage())
            {
                try
                {
                    string folder = string.Format("{0}/{1}", storagePath, folderPath);
                    string renvetecInfoPath = string.Format("{0}/.Renvetec/info.dat", folder);

                    if (File.Exists(renvetecInfoPath))
                    {
                        RenvetecInfo renvetecInfo = ServiceStack.Text.JsonSerializer.DeserializeFromString<RenvetecInfo>(File.ReadAllText(renvetecInfoPath));
                        // An info file that deserializes to null throws here and is caught, so the
                        // scan continues with the next volume.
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
        /// Same flow as the other platforms, followed by the switch to forward slashes.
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
                string[] buf = databasePath.Split(new[]{'<','>'}, StringSplitOptions.RemoveEmptyEntries);

                if (buf.Length != 2)
                {
                    mountResult.MountErrorCode = MountErrorCode.Failed;
                    mountResult.MountedPath = null;
                    return mountResult;
                }

                mountResult.MountErrorCode = MountErrorCode.Mounted;
                // A device found at "/Volumes/Disk/Movies" and a relative part "\Films\a.mkv" give
                // "/Volumes/Disk/Movies/Films/a.mkv" after the next step.
                mountResult.MountedPath = string.Format("{0}{1}", mountResult.MountedPath, buf[1]);
                mountResult.MountedPath = mountResult.MountedPath.Replace("\\", "/");

                return mountResult;
            }

            mountResult.MountErrorCode = MountErrorCode.Mounted;
            mountResult.MountedPath = databasePath.Replace(folder.Path, mountResult.MountedPath);

            mountResult.MountedPath = mountResult.MountedPath.Replace("\\", "/");
            return mountResult;
        }
        
        private static string[] GetVolumesStorage()
        {
            return Directory.GetDirectories("/Volumes");
        }
        /// <summary>
        /// Paths already under UserPaths.MountTarget are returned unchanged; any other path is
        /// rebuilt as "//host/share/..." and mounted, with null returned on any failure.
        /// </summary>
        public static string MountVolume(string path, string user = null, string password = null)
        {
            if(!path.StartsWith(UserPaths.MountTarget))
            {
                try
                {
                    string[] buf = path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    // A host segment equal to this machine's NetBIOS name is replaced with
                    // Environment.MachineName.
                    if (buf[0] == Renvetec.Framework.OSXSystemCallsHelper.GetNetbiosName())
                    {
                        path = string.Format("//{0}/{1}", Environment.MachineName, string.Join("/", buf.Skip(1).ToArray()));
                    }
                    else
                    {
                        // "\\nas\video\Films" becomes "//nas/video/Films".
                        path = string.Format("//{0}/{1}", buf[0], string.Join("/", buf.Skip(1).ToArray()));
                    }
                    
                    string ret = OSXSystemCallsHelper.MountSystemCall(UserPaths.MountTarget, path, user, password);
                    if(ret == null)
                        throw new Exception("Mount command has failed");
                    return ret;
                }
                catch(Exception)
                {
                    return null;
                }
            }
            else
            {
                return path;
            }
        }
        
        /// <summary>
        /// Runs no unmount itself. For a path under /Volumes it returns the first space-separated
        /// field of df's last output line, the filesystem name, with each %20 turned back into a
        /// space; other paths come back unchanged.
        /// </summary>
        public static string UnmountPath(string path)
        {
            if(!path.StartsWith("/Volumes"))
                return path;
                
            List<string> errors = new List<string>();
            var allLines = new List<string>();
            
            try
            {
                string cmd = string.Format("-c \"df -P {0} | Tail -1 | cut -d' ' -f 1\"", QuoteShellArgument(path));
              
                var procInfo = new ProcessStartInfo("sh", cmd)
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                };
             
                Process process = Process.Start(procInfo);
    
                
                using (StreamReader output = process.StandardOutput)
                {
                    while (!output.EndOfStream)
                    {
                        allLines.Add(output.ReadLine());
                    }
                }
    
                using (StreamReader error = process.StandardError)
                {
                    while (!error.EndOfStream)
                    {
                        errors.Add(error.ReadLine());
                    }
                }
                
               
                process.WaitForExit();
                
                // No output from df leaves the input path as the result.
                path = allLines.FirstOrDefault() ?? path;
                path = path.Replace("%20"," ");
            
            }
            catch(Exception)
            {
                // Standard error lines are only logged when an exception is thrown; otherwise they
                // are ignored.
                LogHelper.GetLogger().Error(string.Join(Environment.NewLine, errors));
            }
            
            return path;
        }
    }
}
