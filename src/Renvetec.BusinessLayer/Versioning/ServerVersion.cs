/*
 * Holds the server version constant and derives from it a parsed Version and short table-version
 * strings.
 */
using System;

namespace Renvetec.BusinessLayer.Versioning
{
    public static class ServerVersion
    {
        public const string SERVER_VERSION = "4.27.278";

        public const string UNITY_VERSION_REQUIRED = "4.27.278";

        public static string GetTableVersion()
        {
            var version = GetVersion();

            // Adding an int to a string concatenates them: 4.27.278 gives "427", and the dotted
            // form gives "4.27".
            return version.Major + version.Minor.ToString();
        }

        public static string GetTableVersionWithDot()
        {
            var version = GetVersion();

            return version.Major + "." + version.Minor.ToString();
        }

        public static Version GetVersion()
        {
            return Version.Parse(SERVER_VERSION);
        }
    }
}
