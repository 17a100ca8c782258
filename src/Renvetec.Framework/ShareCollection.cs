/*
 * Lists the shares of a remote computer by running smbclient -L with its pipe-separated output
 * (-g) and parsing each "Type|Name|Comment" line into a Share. The credentials come from
 * ImpersonateUser.Current, and the password travels in the PASSWD environment variable. Once the
 * host name is read, failures are caught. GetShares returns a collection, possibly empty, whose
 * GetResultat tells success, refused access or another error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Renvetec.Framework
{
    /// <summary>
    /// Windows share type values; GetShares produces only disk, printer and IPC.
    /// </summary>
    public enum ShareType
    {
        STYPE_DISKTREE = 0,
        STYPE_PRINTQ = 1,
        STYPE_DEVICE = 2,
        STYPE_IPC = 3
    }

    public class Share
    {
        public string NetName { get; set; }
        public ShareType ShareType { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>
    /// The shares of a computer of the network, listed by the SMB client of the system (smbclient -L) with the credentials in force
    /// </summary>
    public class ShareCollection : IEnumerable
    {
        public enum ShareAccess
        {
            Success,
            Erreur_Droit_Acces,
            Erreur
        }

        private readonly List<Share> _shares = new List<Share>();
        /// <summary>
        /// Starts as Success and only GetShares changes it.
        /// </summary>
        private ShareAccess _resultat = ShareAccess.Success;

        public static ShareCollection GetShares(string computerName)
        {
            // Accepts "\\host", "//host" or "host" by trimming both kinds of slash from both ends.
            var host = computerName.Trim('\\', '/');
            var collection = new ShareCollection();
            try
            {
                var user = ImpersonateUser.Current;
                // A missing current user, or one without a password, gives -N (no password).
                // Otherwise -U names the user, and -W adds the domain when there is one.
                var credentials = user == null || user.Password == null ? "-N" : "-U \"" + user.UserName + "\"" + (string.IsNullOrEmpty(user.Domain) ? "" : " -W \"" + user.Domain + "\"");
                var startInfo = new ProcessStartInfo("smbclient", "-g " + credentials + " -L \"" + host + "\"")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false
                };
                // smbclient reads the password from PASSWD, which is why -U carries only the name.
                if (user != null && user.Password != null)
                    startInfo.EnvironmentVariables["PASSWD"] = user.Password;
                using (var process = Process.Start(startInfo))
                {
                    // Standard output and standard error are joined so that the refusal markers
                    // checked below are found in either stream.
                    var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                    process.WaitForExit();

                    // Lines with fewer than two '|' fields, such as blank or message lines, are
                    // dropped. "Disk|Videos|Movies share" gives disk share "Videos" with remark
                    // "Movies share".
                    foreach (var parts in output.Split('\n').Select(line => line.Trim().Split('|')).Where(parts => parts.Length >= 2))
                    {
                        // Any first field other than Disk, IPC or Printer is skipped.
                        var type = parts[0] == "Disk" ? ShareType.STYPE_DISKTREE : parts[0] == "IPC" ? ShareType.STYPE_IPC : parts[0] == "Printer" ? ShareType.STYPE_PRINTQ : (ShareType?)null;
                        if (type != null)
                            collection._shares.Add(new Share { NetName = parts[1], ShareType = type.Value, Remark = parts.Length > 2 ? parts[2] : null });
                    }

                    // An access or logon refusal outranks the exit code. Shares already parsed
                    // stay in the collection in every case.
                    if (output.Contains("NT_STATUS_ACCESS_DENIED") || output.Contains("NT_STATUS_LOGON_FAILURE"))
                        collection._resultat = ShareAccess.Erreur_Droit_Acces;
                    else if (process.ExitCode != 0)
                        collection._resultat = ShareAccess.Erreur;
                }
            }
            catch (Exception)
            {
                collection._resultat = ShareAccess.Erreur;
            }
            return collection;
        }

        public ShareAccess GetResultat()
        {
            return _resultat;
        }

        public IEnumerator GetEnumerator()
        {
            return _shares.GetEnumerator();
        }
    }
}
