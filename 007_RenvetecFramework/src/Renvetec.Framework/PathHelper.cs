using System.IO;

namespace Renvetec.Framework
{
    /// <summary>
    /// Path parts of the media paths that clients send, which may be Windows paths ('\') as well as Unix ones ('/').
    /// </summary>
    public static class PathHelper
    {
        public static string GetFileName(string path)
        {
            if (path == null)
                return null;

            var index = path.LastIndexOfAny(new[] { '/', '\\' });
            return index < 0 ? path : path.Substring(index + 1);
        }

        public static string GetExtension(string path)
        {
            var fileName = GetFileName(path);
            if (fileName == null)
                return null;

            var index = fileName.LastIndexOf('.');
            return index < 0 ? string.Empty : fileName.Substring(index);
        }

        public static string GetFileNameWithoutExtension(string path)
        {
            var fileName = GetFileName(path);
            if (fileName == null)
                return null;

            var index = fileName.LastIndexOf('.');
            return index < 0 ? fileName : fileName.Substring(0, index);
        }

        /// <summary>
        /// The wanted path, or "name (n).ext" when another file or folder already stands there.
        /// </summary>
        public static string SearchPathNotUse(string wantedPath, string actualPath, bool isDirectory)
        {
            var candidate = wantedPath;
            var folder = Path.GetDirectoryName(wantedPath) ?? string.Empty;
            var name = isDirectory ? Path.GetFileName(wantedPath) : Path.GetFileNameWithoutExtension(wantedPath);
            var extension = isDirectory ? string.Empty : Path.GetExtension(wantedPath);

            for (var i = 1; (File.Exists(candidate) || Directory.Exists(candidate)) && candidate != actualPath; i++)
            {
                candidate = Path.Combine(folder, string.Format("{0} ({1}){2}", name, i, extension));
            }
            return candidate;
        }
    }
}
