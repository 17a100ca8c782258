/*
 * Finds the newest published server build for the current platform and can install it.
 * CheckUpdates filters the remote version list by channel, stores the download Uri and Version,
 * and compares Version with ServerVersion. Upgrade reruns that check. On Docker it then launches
 * update.sh. On Windows it downloads and extracts the installer, starts a batch file that installs
 * the MSI and relaunches the server, and exits the process.
 */
using System;
using Renvetec.Api.Common.UdpMessage;
using Renvetec.BusinessLayer.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.Framework;

namespace Renvetec.BusinessLayer.Versioning
{
    public class CheckVersion
    {
        /// <summary>
        /// Set by CheckUpdates and read by DownloadLastVersion, so CheckUpdates must succeed on the
        /// same instance before a download.
        /// </summary>
        public string Uri;
        public Version Version;

        public CheckUpdateEnum CheckUpdates(VersionChannel channel)
        {
            Console.WriteLine($"Check version for channel {channel}");
            try
            {
                var client = new RenvetecClient();

                AvailableVersionResult availableVersion;

                switch (RenvetecController.ServerRuntimeType)
                {
                    case ServerRuntimeType.MicrosoftWindows:
                    case ServerRuntimeType.V4:
                        // V4 is handled like Windows for both the version list and the installer
                        // name; any other runtime type fails before querying.
                        availableVersion = client.GetAvailableVersion("Windows");
                        break;
                    case ServerRuntimeType.MacOs:
                        availableVersion = client.GetAvailableVersion("OSX");
                        break;
                    case ServerRuntimeType.Docker:
                        availableVersion = client.GetAvailableVersion("Docker");
                        break;
                    default:
                        return CheckUpdateEnum.Failed;
                }

                // Keeps entries whose channel is at or below the requested one and picks the
                // highest as a System.Version rather than as text: "4.3.0" ranks below "4.27.278"
                // although it sorts after it as a string. A malformed version string throws and
                // ends as Failed.
                var lastVersionString =
                    availableVersion.Versions.Select(v => new {V = v, Parsed = new Version(v.Version)})
                        .Where(a => a.V.Channel <= channel)
                        .OrderByDescending(a => a.Parsed)
                        .Select(a => a.V.Version)
                        .FirstOrDefault();

                if (lastVersionString == null)
                {
                    return CheckUpdateEnum.Failed; ;
                }

                switch (RenvetecController.ServerRuntimeType)
                {
                    case ServerRuntimeType.MicrosoftWindows:
                    case ServerRuntimeType.V4:
                        Uri = $"{ConfigurationManager.Configuration.DownloadsUrl}server-win-v{lastVersionString}.exe";
                        break;
                    case ServerRuntimeType.MacOs:
                        Uri = $"{ConfigurationManager.Configuration.DownloadsUrl}server-osx-v{lastVersionString}.dmg";
                        break;
                    case ServerRuntimeType.Docker:
                        Uri = $"{ConfigurationManager.Configuration.DownloadsUrl}Docker/server-docker-v{lastVersionString}.tar.gz";
                        break;
                }
                
                Version = new Version(lastVersionString);

                if (Uri == null || Version == null)
                {
                    return CheckUpdateEnum.Failed;
                }

                // Equal versions count as current: running 4.27.278 against a latest 4.27.278
                // returns IsAlreadyUpToDate.
                if (ServerVersion.GetVersion() >= Version)
                {
                    return CheckUpdateEnum.IsAlreadyUpToDate;
                }

                return CheckUpdateEnum.CanUpgrade;
            }
            catch (Exception ex)
            {

            }

            // Reached only after an exception, for example from the client call or from Version
            // parsing.
            return CheckUpdateEnum.Failed;
        }

        public async Task<CheckUpdateEnum> Upgrade(VersionChannel channel)
        {
            bool isNew;
            // The named task guards against a second upgrade: if one already exists, the call
            // reports UpgradeStarted instead of starting again. The using block disposes the task
            // on every return path.
            var task = ServiceLocator.Current.GetInstance<ITaskManager>().GetOrCreate("UpdateServerTask", Guid.Empty, null, out isNew);
            if (!isNew)
            {
                return CheckUpdateEnum.UpgradeStarted;
            }
            
            using (task)
            {
                Console.WriteLine("Upgrading server started");

                var runtimeType = RenvetecController.ServerRuntimeType;
                var isWindows = runtimeType == ServerRuntimeType.MicrosoftWindows || runtimeType == ServerRuntimeType.V4;

                // The && keeps IsElevated, which relies on WindowsIdentity, from being evaluated
                // on non-Windows runtimes.
                if (isWindows && !IsElevated)
                {
                    Console.WriteLine("UAC Required");

                    return CheckUpdateEnum.UACRequired;
                }
                
                // Refreshes Uri and Version, which DownloadLastVersion depends on; any result
                // other than CanUpgrade is passed back unchanged.
                var checkVersion = CheckUpdates(channel);
                if (checkVersion != CheckUpdateEnum.CanUpgrade)
                {
                    return checkVersion;
                }

                if (runtimeType == ServerRuntimeType.Docker)
                {
                    return DockerLaunchInstall() ? CheckUpdateEnum.UpgradeStarted : CheckUpdateEnum.Failed;
                }

                // MacOs and other runtimes stop here, even when CheckUpdates found a newer build.
                if (!isWindows)
                {
                    return CheckUpdateEnum.Failed;
                }

                var path = Path.GetTempPath();

                var installerUri = await DownloadLastVersion(path, task);

                if (installerUri == null)
                {
                    return CheckUpdateEnum.Failed;
                }
                
                var extractPath = Path.GetTempPath() + "RenvetecInstall";


                // Extraction must finish before InstallCleanUpStart searches the folder for
                // setup.msi.
                if (!Extract(installerUri, extractPath))
                {
                    return CheckUpdateEnum.Failed;
                }
                

                if (!InstallCleanUpStart(installerUri, extractPath))
                {
                    return CheckUpdateEnum.Failed;
                }
                Console.WriteLine("Update finished. Closing server.");

                // Ends the process so the delayed batch file can install and restart the server;
                // the return below is not reached once Exit runs.
                Environment.Exit(0);

                return CheckUpdateEnum.None;
            }
        }

        /// <summary>
        /// Starts update.sh through bash -c without waiting, so true only means the process
        /// started.
        /// </summary>
        private bool DockerLaunchInstall()
        {
            try
            {
                Console.WriteLine("Updating...");

                Process serverProcess = new Process();
                serverProcess.StartInfo.FileName = "/bin/bash";
                serverProcess.StartInfo.Arguments = $@"-c {Path.Combine(UserPaths.RenvetecExePath, "update.sh")}";
                serverProcess.StartInfo.UseShellExecute = false;
                serverProcess.StartInfo.CreateNoWindow = true;
                serverProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                serverProcess.Start();
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("UPDATING FAILED => " + e.Message);
                return false;
            }
        }


        /// <summary>
        /// Starts a hidden process and, when wait is true, blocks until it exits. The exit code is
        /// never read, so true means started, or also finished when waiting. Any exception yields
        /// false.
        /// </summary>
        private bool ProcessStart(string path, string arguments, string workingDirectory, bool wait)
        {
            try
            {
                var process = new Process();
                process.StartInfo = new ProcessStartInfo(path, arguments)
                {
                    Verb = "runas",
                    WorkingDirectory = workingDirectory,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                process.Start();
                if (wait)
                {
                    process.WaitForExit();
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes install.bat to the temp folder and starts it without waiting. The batch pings
        /// localhost three times as a delay, runs msiexec quietly on the first setup.msi found
        /// under extractPath, deletes the installer, removes the folder and reruns the current
        /// command line.
        /// </summary>
        private bool InstallCleanUpStart(string installerPath, string extractPath)
        {
            Console.WriteLine("CheckVersion.InstallCleanUpStart");

            var installer = Directory.GetFiles(extractPath, "setup.msi", SearchOption.AllDirectories).FirstOrDefault();
            

            StringBuilder bat = new StringBuilder();
            bat.AppendLine("ping 127.0.0.1 -n 3 > nul");
            bat.AppendLine($"msiexec /quiet /i \"{installer}\"");
            bat.AppendLine($"del \"{installerPath}");
            bat.AppendLine($"rmdir /S /Q \"{extractPath}\"");
            bat.AppendLine($"start \"\" {Environment.CommandLine}");


            string batPath = Path.GetTempPath() + "install.bat";

            File.WriteAllText(batPath, bat.ToString());

            return ProcessStart(batPath, null, Path.GetTempPath(), false);
        }

        /// <summary>
        /// Runs the downloaded executable with /extract:&lt;extractPath&gt; and waits for it,
        /// creating the folder first if needed.
        /// </summary>
        private bool Extract(string installerPath, string extractPath)
        {
            Console.WriteLine("Extracting MSI Installer...");
            if (!Directory.Exists(extractPath))
            {
                Directory.CreateDirectory(extractPath);
            }
            return ProcessStart(installerPath, "/extract:" + extractPath, Path.GetTempPath(), true);
        }

        /// <summary>
        /// Decides elevation by comparing the token's owner SID with its user SID; a null identity
        /// counts as not elevated.
        /// </summary>
        private static bool IsElevated
        {
            get
            {
                var id = WindowsIdentity.GetCurrent();
                if (id == null)
                {
                    return false;
                }

                return id.Owner != id.User;
            }

        }

        /// <summary>
        /// Downloads Uri into memory, writes it under destination and returns that path, which
        /// Extract runs and the batch later deletes. Without a Uri it returns null.
        /// </summary>
        private async Task<string> DownloadLastVersion(string destination, TaskItem taskItem)
        {
            if (Uri == null)
            {
                return null;
            }

            Console.WriteLine("Downloading last version...");

            IWebRequestHelper webRequestHelper = ServiceLocator.Current.GetInstance<IWebRequestHelper>();

            webRequestHelper.OnStart += (size) =>
            {
                taskItem.MaxValue = (int)size;
            };
            webRequestHelper.OnProgress += (current) =>
            {
                // Computes progress as current over the size from OnStart: 250 of 1000 bytes
                // prints 25%. Once the download reaches its size, both counters reset to 0.
                Console.WriteLine($"Downloading last version... ({Math.Ceiling((float)current / taskItem.MaxValue * 100)}%)");
                taskItem.CurrentValue = (int)current;
                if (taskItem.CurrentValue >= taskItem.MaxValue)
                {
                    taskItem.CurrentValue = 0;
                    taskItem.MaxValue = 0;
                }
            };

            var datas = await webRequestHelper.GetDataAsync(Uri);

            Console.WriteLine("Download terminated. Writting to file...");

            destination = Path.Combine(destination, PathHelper.GetFileName(Uri));

            File.WriteAllBytes(destination, datas);

            return destination;
        }
    }
}
