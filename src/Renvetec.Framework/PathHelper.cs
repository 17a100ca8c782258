using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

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

            // Both separators are searched, so a Windows path still splits on Unix:
            // "C:\Films\a.mkv" gives "a.mkv".
            var index = path.LastIndexOfAny(new[] { '/', '\\' });
            return index < 0 ? path : path.Substring(index + 1);
        }

        public static string GetExtension(string path)
        {
            var fileName = GetFileName(path);
            if (fileName == null)
                return null;

            // The dot is looked for in the file name only, so a dot in a folder name is ignored.
            // "a.tar.gz" gives ".gz", and a name with no dot gives an empty string.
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
            // Unlike the helpers above, this uses System.IO.Path, so only the separators of the
            // running system count.
            var candidate = wantedPath;
            var folder = Path.GetDirectoryName(wantedPath) ?? string.Empty;
            var name = isDirectory ? Path.GetFileName(wantedPath) : Path.GetFileNameWithoutExtension(wantedPath);
            var extension = isDirectory ? string.Empty : Path.GetExtension(wantedPath);

            // Stops when the candidate is free or is the item's own current path, so renaming onto
            // itself keeps the name. If "Film.mkv" is taken, "Film (1).mkv" is tried, then "Film
            // (2).mkv".
            for (var i = 1; (File.Exists(candidate) || Directory.Exists(candidate)) && candidate != actualPath; i++)
            {
                candidate = Path.Combine(folder, string.Format("{0} ({1}){2}", name, i, extension));
            }
            return candidate;
        }
    
        /// <summary>
        /// Is the path in the video share of a Renvetec NAS (\\host\Videos\Movies or \\host\Videos\TVShows)
        /// </summary>
        public static bool IsFolderInRenvetecNas(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith(@"\\"))
                return false;

            // \\host\Videos\Movies\X splits into host, Videos, Movies, X. At least four parts are
            // needed, so only what lies under Movies or TVShows counts, not those folders
            // themselves.
            var parts = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length >= 4
                && parts[1].Equals("Videos", StringComparison.OrdinalIgnoreCase)
                && (parts[2].Equals("Movies", StringComparison.OrdinalIgnoreCase) || parts[2].Equals("TVShows", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A title that can name a file or a folder: no accents, no character that a path refuses, single spaces
        /// </summary>
        public static string NormalizeAndCleanTitle(string title)
        {
            if (title == null)
                return null;

            // FormD splits "é" into "e" plus a combining mark. Dropping the marks and recomposing
            // gives "e".
            var withoutAccents = new string(title.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                .ToArray()).Normalize(NormalizationForm.FormC);
            // The system list varies by platform. Adding the Windows reserved characters gives the
            // same result everywhere.
            var invalids = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            var cleaned = new string(withoutAccents.Select(c => invalids.Contains(c) ? ' ' : c).ToArray());
            // Refused characters become spaces, then space runs collapse and the ends are trimmed:
            // "Alien: Resurrection" gives "Alien Resurrection".
            return string.Join(" ", cleaned.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
