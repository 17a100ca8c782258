/*
 * Runs macOS command-line tools as child processes. One call reads the NetBIOS name from the SMB
 * server preferences and falls back to the machine name. The other mounts an SMB share with
 * mount_smbfs into a folder it creates under a mount target. Both go through Run, which captures
 * standard output and the exit code. Run reports a process that cannot start as exit code -1 with
 * null output, so callers test the exit code rather than catch.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Renvetec.Framework
{
    /// <summary>
    /// System calls of macOS: the NetBIOS name of the machine and the mount of SMB shares (mount_smbfs)
    /// </summary>
    public static class OSXSystemCallsHelper
    {
        public static string GetNetbiosName()
        {
            // A missing key, a failed tool or an empty answer all give Environment.MachineName.
            // The answer is trimmed of surrounding white space, such as its final line break.
            var name = Run("defaults", "read /Library/Preferences/SystemConfiguration/com.apple.smb.server NetBIOSName", out var exitCode);
            return exitCode == 0 && !string.IsNullOrWhiteSpace(name) ? name.Trim() : Environment.MachineName;
        }

        /// <summary>
        /// Mounts //host/share in a folder of the mount target; the folder, or null when the mount failed
        /// </summary>
        public static string MountSystemCall(string mountTarget, string path, string user, string password)
        {
            // The folder name flattens the share path: "/host/share" splits into "host" and
            // "share", which join as "host_share" under the mount target. CreateDirectory does
            // nothing when the folder already exists.
            var target = Path.Combine(mountTarget, string.Join("_", path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)));
            Directory.CreateDirectory(target);

            // With no user the share is mounted as guest. User and password are percent-escaped so
            // that '@', ':' or '/' inside them cannot break the //user:password@host/share form.
            // An empty password leaves the ':' out.
            var credentials = string.IsNullOrEmpty(user) ? "guest" : Uri.EscapeDataString(user) + (string.IsNullOrEmpty(password) ? "" : ":" + Uri.EscapeDataString(password));
            var share = "//" + credentials + "@" + path.TrimStart('/');
            // -N stops mount_smbfs from asking for a password. When the mount fails, the created
            // folder stays in place and the method returns null.
            Run("mount_smbfs", "-N \"" + share + "\" \"" + target + "\"", out var exitCode);
            return exitCode == 0 ? target : null;
        }

        /// <summary>
        /// Output is read to its end before WaitForExit. Standard error is not redirected.
        /// </summary>
        private static string Run(string fileName, string arguments, out int exitCode)
        {
            try
            {
                using (var process = Process.Start(new ProcessStartInfo(fileName, arguments) { RedirectStandardOutput = true, UseShellExecute = false }))
                {
                    var output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                    return output;
                }
            }
            catch (Exception)
            {
                exitCode = -1;
                return null;
            }
        }
    }
}
