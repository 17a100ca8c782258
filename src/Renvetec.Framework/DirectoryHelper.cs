using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using ServiceStack.Logging;


namespace Renvetec.Framework
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Only existence is tested. Failures are logged and give false.
        /// </summary>
        public static bool CheckReadAccess(string path)
        {
            try
            {
                return Directory.Exists(path);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Warn(ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Returns null on failure, unlike the GetFiles overloads, which return an empty array.
        /// </summary>
        public static async Task<string[]> GetFilesAsync(string folder)
        {
            string[] files = null;

            try
            {
                files = await Task.Factory.StartNew(() => Directory.GetFiles(folder));
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
            }

            return files;
        }

        /// <summary>
        /// Failures are logged and give an empty array, so a missing folder looks like an empty
        /// one.
        /// </summary>
        public static string[] GetFiles(string folder, string filter)
        {
            var files = new string[0];
            try
            {
                files = Directory.GetFiles(folder, filter);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
            }

            return files;
        }

        public static string[] GetFiles(string folder, string filter, SearchOption option)
        {
            var files = new string[0];
            try
            {
                files = Directory.GetFiles(folder, filter, option);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
            }

            return files;
        }

        public static string[] GetDirectories(string path)
        {
            var directories = new string[0];

            try
            {
                directories = Directory.GetDirectories(path);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
            }

            return directories;
        }

        public static string[] GetDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            var directories = new string[0];

            try
            {
                directories = Directory.GetDirectories(path, searchPattern, searchOption);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
            }

            return directories;
        }

        /// <summary>
        /// Only exceptions raised while setting up the enumeration are caught. Errors during the
        /// later parallel enumeration reach the caller, and item order is not kept.
        /// </summary>
        public static IEnumerable<string> EnumerateDirectories(string path)
        {
            try
            {
                return Directory.EnumerateDirectories(path).AsParallel();
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
            }
            return new string[0];
        }

        public static IEnumerable<string> EnumerateFiles(string path)
        {
            try
            {
                return Directory.EnumerateFiles(path).AsParallel();
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
            }
            return new string[0];
        }

        public static DriveInfo[] GetDrives()
        {
            return
                DriveInfo.GetDrives()
                    .Select(a => a)
                    .ToArray();
        }

        /// <summary>
        /// Merges both sources and removes duplicates ignoring case. The first spelling is kept.
        /// </summary>
        public static string[] EnumerablesComputers()
        {
            var netBrowser = new NetworkBrowser();
            var compsInDomain = netBrowser.GetNetworkComputers();
            var hosts = WNetEnum.WNETOE(null);

            var computers = new List<string>();
            computers.AddRange(compsInDomain);
            computers.AddRange(hosts);
            return computers.Distinct(StringComparer.Create(CultureInfo.InvariantCulture, true)).ToArray();

        }

        public static IEnumerable<string> EnumerateFiles(string path, string pattern, SearchOption searchOption)
        {
            try
            {
                return Directory.EnumerateFiles(path, pattern, searchOption).AsParallel();
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
            }
            return new string[0];
        }

        public static IEnumerable<string> EnumerateFiles(string path, string filters)
        {
            try
            {
                return Directory.EnumerateFiles(path, filters).AsParallel();
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
            }
            return new string[0];
        }

        public static string GetValidPathChars(string path)
        {
            // Null becomes "[Empty]". Each invalid character is replaced by a hyphen and the
            // length is kept: "a|b" gives "a-b".
            if (path == null)
            {
                path = "[Empty]";
            }
            // converting string to array of characters
            var chars = path.ToCharArray();

            // iterating through each character
            for (var i = 0; i < chars.Length; i++)
            {
                // if character is invalid, replace it with a hyphen
                if (Invalids.Contains(chars[i]))
                {
                    chars[i] = '-';
                }
            }

            return new string(chars);
        }

        private static char[] _invalids;

        private static char[] Invalids
        {
            get
            {
                // Includes the invalid file name characters, so on Windows separators and colons
                // are replaced too: "C:\x" gives "C--x".
                return _invalids ?? (_invalids = Path.GetInvalidPathChars().Union(Path.GetInvalidFileNameChars()).ToArray());
            }
        }

        public static string CleanFilename(string title)
        {
            if (title == null)
            {
                return null;
            }

            // Same replacement as GetValidPathChars, but null stays null.
            return Invalids.Aggregate(title, (current, c) => current.Replace(c, '-'));
        }

        public static bool AreEquals(string path1, string path2)
        {
            // False when either path is null, even when both are.
            if (path1 == null || path2 == null)
            {
                return false;
            }

            // Only one trailing separator is removed. The comparison ignores case using the
            // current culture, so "C:\A\" equals "c:\a".
            try
            {
                // remove final separator char
                if (path1.EndsWith(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture)))
                {
                    path1 = path1.Substring(0, path1.Length - 1);
                }
                // remove final separator char
                if (path2.EndsWith(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture)))
                {
                    path2 = path2.Substring(0, path2.Length - 1);
                }

                return path1.Equals(path2, StringComparison.CurrentCultureIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsEmpty(string directory)
        {
            // Only files are counted, so a folder holding only subfolders is empty. Throws if the
            // directory is missing.
            return !Directory.GetFiles(directory).Any();
        }
    }
}
