using System;
using Renvetec.BusinessLayer.Configuration;

namespace Renvetec.Plugin.TMDB
{
    /// <summary>
    /// Hosts and key of TMDB, read from the server settings (Configuration.xml) at each call
    /// </summary>
    internal static class TmdbSettings
    {
        public const string DefaultApiUrl = "https://api.themoviedb.org/3/";
        public const string DefaultImageUrl = "http://image.tmdb.org/t/p/";

        // Sizes that TMDB's image server serves (configuration: poster_sizes, backdrop_sizes, still_sizes, profile_sizes)
        public const string OriginalSize = "original";
        public const string PosterSearchSize = "w342";
        public const string PosterPreviewSize = "w185";
        public const string BackdropPreviewSize = "w300";
        public const string StillSize = "w300";
        public const string ProfileSize = "w185";

        /// <summary>
        /// Read on every access, so a settings change applies without a restart. A blank setting
        /// falls back to the default.
        /// </summary>
        public static string ApiUrl => WithSlash(Read(c => c.TmdbApiUrl) ?? DefaultApiUrl);

        public static string ApiKey => Read(c => c.TmdbApiKey);

        public static string ImageUrl => WithSlash(Read(c => c.TmdbImageUrl) ?? DefaultImageUrl);

        /// <summary>
        /// Full address of a TMDB picture: {image base}{size}{file_path}; null without file path
        /// </summary>
        public static string ImageUri(string size, string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                return null;
            // Ensures exactly one slash between size and path: size "w185" with "/a.jpg" or
            // "a.jpg" both give {image base}w185/a.jpg.
            return ImageUrl + size + (filePath.StartsWith("/") ? filePath : "/" + filePath);
        }

        private static string Read(Func<Configuration, string> get)
        {
            try
            {
                var value = get(ConfigurationManager.Configuration);
                return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
            }
            catch (Exception)
            {
                // No readable configuration (no data folder): the defaults apply
                return null;
            }
        }

        private static string WithSlash(string url)
        {
            // Ensures the base ends with a slash so the size or relative path can be appended
            // directly.
            return url.EndsWith("/") ? url : url + "/";
        }
    }
}
