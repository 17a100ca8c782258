using System;
using Renvetec.Models.Common;

namespace Renvetec.ScraperIdsManagement
{
    /// <summary>
    /// The scraper named by a setting or a stored scraper row, whatever spelling the version that wrote it used
    /// </summary>
    public class ScraperNameConverter
    {
        public static ScraperNameConverter Instance { get; } = new ScraperNameConverter();

        public ScraperName StringScraperNameToEnum(string scraperName)
        {
            // Stored names may carry spaces or JSON quotes around them; a null name becomes empty
            // and ends as Unknown.
            var name = (scraperName ?? string.Empty).Trim().Trim('"');
            ScraperName result;
            if (Enum.TryParse(name, true, out result))
                return result;

            // These are spellings that match no member name, compared without case; anything else
            // gives Unknown, never an error.
            switch (name.ToLowerInvariant())
            {
                case "themoviedb":
                    return ScraperName.Tmdb;
                case "tvdb":
                    return ScraperName.TheTvdb;
                case "renvetecdb":
                    return ScraperName.Renvetec;
                default:
                    return ScraperName.Unknown;
            }
        }
    }
}
