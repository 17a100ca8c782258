using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Renvetec.Framework;

namespace Renvetec.BusinessLayer
{
    /// <summary>
    /// Shares a folder of this machine on the network (a Samba user share) so that the players reach it by its UNC path
    /// </summary>
    public class NetworkRewriteUrlEngine
    {
        private readonly string _folder;

        public NetworkRewriteUrlEngine(string folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// The UNC path of the shared folder (\\machine\share), or null when it could not be shared
        /// </summary>
        public async Task<string> DoWorkShareFolder()
        {
            // Returns null when the folder is blank or missing, when the share command fails, or
            // when it throws.
            if (string.IsNullOrWhiteSpace(_folder) || !Directory.Exists(_folder))
                return null;

            // Spaces become underscores, e.g. "My Movies" becomes "My_Movies". Folders with the
            // same last segment get the same share name.
            var shareName = new DirectoryInfo(_folder).Name.Replace(" ", "_");
            try
            {
                // The share is read-only for Everyone and allows guest access. Stderr is read to
                // the end before WaitForExit, so a full error pipe cannot stall the child.
                using (var process = Process.Start(new ProcessStartInfo("net", $"usershare add \"{shareName}\" \"{_folder}\" \"Renvetec\" Everyone:R guest_ok=y")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false
                }))
                {
                    var error = await process.StandardError.ReadToEndAsync();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        LogHelper.GetLogger().Warn("Unable to share " + _folder + " : " + error);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.GetLogger().Warn("Unable to share " + _folder, ex);
                return null;
            }

            // The UNC path uses the machine name, not an address, e.g. \\HOST\My_Movies.
            return @"\\" + Environment.MachineName + @"\" + shareName;
        }
    }
}
