/*
 * Resolves stored media paths on a Linux NAS. Folders with a StorageId never resolve here because
 * the removable-device search returns null. For a host-based folder the first path segment is
 * compared with this machine's host name and addresses: when it names this machine, the share name
 * is looked up in the Samba configuration files and mapped to its local directory. Otherwise the
 * share is mounted over CIFS under /mnt/Renvetec through sh -c commands, with arguments quoted by
 * QuoteShellArgument. Resolved paths always use forward slashes.
 */
using ServiceStack.Logging;
using Microsoft.Practices.ServiceLocation;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;

using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using Directory = System.IO.Directory;
using ServiceStack.Text;

namespace Renvetec.BusinessLayer.PathHelpers
{
    public class NasPathHelper : AbstractPathHelper
    {
        /// <summary>
        /// Maps each Samba share name to its directory. Only a line that starts with "[" and ends
        /// with "]" without leading spaces opens a section, and only the first "path=/" line of a
        /// section is kept, since the current name is cleared after it.
        /// </summary>
        private Dictionary<string, string> GetLocalShares()
        {
            Dictionary<string, string> shares = new Dictionary<string, string>();

            string[] smbConf = ReadSmbConf();
            if (smbConf == null)
            {
                return shares;
            }

            string currentShareName = null;
            foreach (string line in smbConf)
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentShareName = line.Trim('[', ']');
                }
                else if (!string.IsNullOrEmpty(currentShareName) && line.Trim().Replace(" ", "").StartsWith("path=/"))
                {
                    // "path = /volume1/video" splits on '=' and the last piece, trimmed, gives
                    // "/volume1/video".
                    string sharePath = line.Split(new char[] {'='}, StringSplitOptions.RemoveEmptyEntries).LastOrDefault().Trim();
                    // The configuration files are read one after another, so a share name that
                    // appears again later overwrites the earlier directory.
                    shares[currentShareName] = sharePath;
                    currentShareName = null;
                }
            }

            return shares;
        }

        /// <summary>
        /// Concatenates the lines of every configuration file that exists, in the listed order.
        /// Returns an empty array, after logging, when none exists, and null only when reading
        /// throws.
        /// </summary>
        private string[] ReadSmbConf()
        {
            try
            {
                string[] additionalFileSmbConf = new string[]
                    {
                        "/etc/samba/smb.conf",
                        "/etc/samba/smb.share.conf",
                        "/usr/syno/etc/smb.conf",
                        "/usr/syno/etc/smb.share.conf"
                        
                    };

                List<string> allFilesRead = new List<string>();
                foreach (string smbConfPath in additionalFileSmbConf)
                {
                    if (File.Exists(smbConfPath))
                    {
                        allFilesRead.AddRange(File.ReadAllLines(smbConfPath));
                    }
                }
               
                if(!allFilesRead.Any())
                    ServiceLocator.Current.GetInstance<ILog>().Error("Unable to find smb.conf");

                return allFilesRead.ToArray();
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error("Unable to load smb.conf", e);
                return null;
            }
        }

        /// <summary>
        /// Same flow as the other platforms, followed by the switch to forward slashes.
        /// </summary>
        public override MountResult GetContextualMediaPath(string databasePath,Repository repository)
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

            // Only reachable when the removable-device search finds the folder, which the null
            // result above makes impossible on this platform.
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
                mountResult.MountedPath = string.Format("{0}{1}", mountResult.MountedPath, buf[1]);
                mountResult.MountedPath = mountResult.MountedPath.Replace("\\", "/");

                return mountResult;
            }

            mountResult.MountErrorCode = MountErrorCode.Mounted;
            // Folder "\\nas\video" resolved to "/volume1/video" turns "\\nas\video\Films\a.mkv"
            // into "/volume1/video\Films\a.mkv", and the next step gives
            // "/volume1/video/Films/a.mkv".
            mountResult.MountedPath = databasePath.Replace(folder.Path, mountResult.MountedPath);

            mountResult.MountedPath = mountResult.MountedPath.Replace("\\", "/");
            return mountResult;
        }

        public override string LookForRemovableDevice(string folderPath, Guid storageId)
        {

            return null;
        }

        #region Network mounts

        /// <returns>mounted path</returns>
        public override MountResult Mount(Folder folder)
        {
            // Either a local share directory or a /mnt/Renvetec mount point; null becomes a Failed
            // result.
            string mountedPath = MountAndGetContextualPath(folder);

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

        /// <summary>
        /// The path is split on both slash kinds, so "\\nas\video\Films" gives ["nas", "video",
        /// "Films"]. The host segment is compared case-insensitively with the host name and then
        /// with each address string.
        /// </summary>
        private string MountAndGetContextualPath(Folder folder)
        {
            
            string addressIp = Dns.GetHostName();
            IPAddress[] allIpAddr = Dns.GetHostAddresses(addressIp);
      
            string[] pathDecomposed = folder.Path.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            Console.WriteLine(pathDecomposed[0]);
            Console.WriteLine(addressIp);
            if (string.Equals(pathDecomposed[0], addressIp, StringComparison.InvariantCultureIgnoreCase))
            {
                return NasPathLocal(pathDecomposed);
            }
            else
            {
                foreach(IPAddress ip in allIpAddr)
                    if (string.Equals(pathDecomposed[0], ip.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        return NasPathLocal(pathDecomposed);
                    }
            }

            return NasPathNetwork(folder);
        }

        /// <summary>
        /// Expects at least host and share segments. The share lookup is case-sensitive; unknown
        /// shares give null.
        /// </summary>
        private string NasPathLocal(string[] pathDecomposed)
        {
            
            Dictionary<string, string> localShares = GetLocalShares();

            if (localShares.ContainsKey(pathDecomposed[1]))
            {
                string contextualPath = localShares[pathDecomposed[1]];

                // ["nas", "video", "Films", "Kids"] with share video at "/volume1/video" gives
                // "/volume1/video/Films/Kids".
                foreach (string somePath in pathDecomposed.Skip(2))
                {
                    contextualPath = contextualPath + "/" + somePath;
                }
                return contextualPath;
            }

            return null;
        }

        /// <summary>
        /// Each /proc/mounts line holds the device, then the mount point, separated by spaces; the
        /// second field must equal the path exactly.
        /// </summary>
        private static bool IsMounted(string path)
        {
            return File.Exists("/proc/mounts") && File.ReadAllLines("/proc/mounts").Any(l => { string[] f = l.Split(' '); return f.Length > 1 && f[1] == path; });
        }

        /// <summary>
        /// Host and share are joined without a separator, so "\\nas\video" maps to
        /// "/mnt/Renvetec/nasvideo", the same directory MountPathNetwork creates. The mount is only
        /// attempted when that point is not already listed as mounted.
        /// </summary>
        private string NasPathNetwork(Folder folder)
        {
            try
            {
                string[] pathDecomposed = folder.Path.Split(new char[] { '/', '\\', }, StringSplitOptions.RemoveEmptyEntries);


                string mountPath = "/mnt/Renvetec/"+ pathDecomposed[0] + pathDecomposed[1];
     

                if (!IsMounted(mountPath))
                {
                       // The return value is not used; the mount point is returned whether or not
                       // the mount succeeds.
                       MountPathNetwork(folder);
                }
                
                return mountPath;

            }
            catch (Exception)
            {
             
                return null;
            }
        }

        /// <summary>
        /// Builds "//host/share" from the first two path segments and the local mount point from
        /// their concatenation.
        /// </summary>
        public string MountPathNetwork(Folder folder)
         {

            try
            {

                if (folder == null)
                {
                    return null;
                }

                Console.WriteLine("L'utilisateur est" + folder.UserName);

                string[] pathDecomposed = folder.Path.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                string computerPath = "//" + pathDecomposed[0] + "/" + pathDecomposed[1];
                string pathMount = pathDecomposed[0] + pathDecomposed[1];
                string createDir =  "mkdir /mnt/Renvetec/" + QuoteShellArgument(pathMount);

                string mountPath = "";


                // The parent directory is created first and waited on, because the share's own
                // directory is created inside it.
                if(!Directory.Exists("/mnt/Renvetec"))
                {
                    ProcessStartInfo procStartInfo = new ProcessStartInfo("sh", "-c \"mkdir /mnt/Renvetec\"")
                    {
                        UseShellExecute = false,
                        RedirectStandardError = true,
                        RedirectStandardOutput = true
                    };
                    Process.Start(procStartInfo).WaitForExit();
                
                
                }
                // The command is later placed inside sh -c "...", which is why every argument
                // passes through QuoteShellArgument.
                mountPath = string.Format("mount -t cifs {0}  /mnt/Renvetec/{1} -o username={2}",
                                QuoteShellArgument(computerPath), QuoteShellArgument(pathMount), QuoteShellArgument(folder.UserName), folder.Host);

                if (!Directory.Exists("/mnt/Renvetec/"+pathMount))
                {
                    ProcessStartInfo procStartInfo = new ProcessStartInfo("sh", "-c \"" + createDir + "\"") 
                    
                    {
                        UseShellExecute = false,
                        RedirectStandardError = true,
                        RedirectStandardOutput = true
                    };
                    Process.Start(procStartInfo).WaitForExit();
                }


             
                ProcessStartInfo procStartInfoMount = new ProcessStartInfo("sh", "-c \"" + mountPath + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                };
                // mount.cifs reads the password from the PASSWD environment variable, so the
                // decrypted password is given to that one process and not put in the command line.
                procStartInfoMount.EnvironmentVariables["PASSWD"] = Framework.CryptoHelper.Decrypt(folder.UserPassword, "CRYPTO_KEY_PLACEHOLDER");
                // The mount process is started without waiting for it to exit.
                Process.Start(procStartInfoMount);   

                


                return "/mnt/Renvetec/"+pathMount;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return e.Message;
            }
        }

        /// <summary>
        /// Empty or null input does nothing. Otherwise a forced umount and then an rmdir of the
        /// mount point are started, each in its own shell; rmdir removes only an empty directory.
        /// </summary>
        public void UMountPathNetwork(string synologypath)
        {
            if (string.IsNullOrEmpty(synologypath))
            {
                return;
            }

            string umountPath = "";


            umountPath = string.Format("umount -f {0}", QuoteShellArgument(synologypath));
            Console.WriteLine(umountPath);


            ProcessStartInfo procStartInfo = new ProcessStartInfo("sh", "-c \"" + umountPath + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            Process.Start(procStartInfo);

            ProcessStartInfo procStartInfoRmdir = new ProcessStartInfo("sh", "-c \"rmdir " + QuoteShellArgument(synologypath) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };

            Process.Start(procStartInfoRmdir);


        }

        //Prend une ligne de commande par exemple "mount -t err"
        //Prend renvoi le résultat de la commande
        //Fait passez la ligne de commande par terminal
        public static List<string> RunCommandLine(string commandline)
        {
            List<string> stdout = new List<string>();
            List<string> stderr = new List<string>();

            try
            {
                ProcessStartInfo procStartInfo = new ProcessStartInfo("sh", "-c \"" + commandline + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                };

				Process proc = Process.Start(procStartInfo);

                // Standard output is read to its end before standard error.
                using (StreamReader output = proc.StandardOutput)
                {
                    while (!output.EndOfStream)
                    {
                        stdout.Add(output.ReadLine());
                    }
                }


                using (StreamReader error = proc.StandardError)
                {
                    while (!error.EndOfStream)
                    {
                        stderr.Add(error.ReadLine());
                    }
                }

                // Any line on standard error counts as failure, even when the exit code is zero;
                // the throw is caught below and the method returns null.
                if (stderr.Count > 0)
                {
                    throw new Exception("Failed to execute command : " + commandline);
                }

                proc.WaitForExit();
                
            }

            catch (Exception e)
            {

                Console.Error.Write(e);
                return null;
              
            }

            return stdout;
        }

        #endregion
    }

}
