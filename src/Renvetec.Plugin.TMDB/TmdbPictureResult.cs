/*
 * Describes one TMDB picture offered for an item: its kind, season and episode, full-size and
 * preview addresses, language, priority and rating. From builds it from a TMDB image entry.
 */
using Renvetec.Common.Core;
using Renvetec.Plugin.TMDB.TmdbJson;

namespace Renvetec.Plugin.TMDB
{
    /// <summary>
    /// A TMDB picture offered for an item (IScraperPictures)
    /// </summary>
    internal class TmdbPictureResult : IPictureResult
    {
        public PictureType PictureType { get; set; }
        public int Season { get; set; }
        public int? Episode { get; set; }
        public string Uri { get; set; }
        public string PreviewUri { get; set; }
        public string[] CulturesName { get; set; }
        public int ScraperPriority { get; set; }
        public float Rating { get; set; }

        /// <summary>
        /// Returns null for a null image or a blank FilePath, and every caller filters those nulls
        /// out. Season defaults to 0, which the scraper passes for movie, collection and show
        /// pictures.
        /// </summary>
        internal static TmdbPictureResult From(Image image, PictureType type, string previewSize, int priority, int season = 0, int? episode = null)
        {
            if (image == null || string.IsNullOrWhiteSpace(image.FilePath))
                return null;
            return new TmdbPictureResult
            {
                PictureType = type,
                Season = season,
                Episode = episode,
                Uri = TmdbSettings.ImageUri(TmdbSettings.OriginalSize, image.FilePath),
                PreviewUri = TmdbSettings.ImageUri(previewSize, image.FilePath),
                // No language (iso_639_1 null): a picture without text
                CulturesName = new[] { image.Iso639_1 ?? "" },
                ScraperPriority = priority,
                Rating = (float)image.VoteAverage
            };
        }
    }
}
