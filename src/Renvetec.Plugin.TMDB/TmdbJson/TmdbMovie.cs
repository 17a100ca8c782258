/*
 * Json.NET shape of a full TMDB movie answer with credits and release dates appended, on top of
 * the search-result fields. GetReleaseDate picks a date for a language: it takes the country from
 * a five-character culture name and looks for the earliest limited or regular theatrical release
 * there. Without one, it falls back to the inherited primary release date. TmdbReleaseDate.Parse
 * keeps only the date part of either TMDB date form.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    /// <summary>
    /// Answer of movie/{id}?append_to_response=credits,release_dates
    /// </summary>
    public class TmdbMovie : TmdbSearchMovie
    {
        [JsonProperty("imdb_id")]
        public string ImdbId { get; set; }
        /// <summary>
        /// Minutes; null when the answer has no value.
        /// </summary>
        [JsonProperty("runtime")]
        public int? Runtime { get; set; }
        [JsonProperty("genres")]
        public TmdbGenre[] Genres { get; set; }
        /// <summary>
        /// Null when the movie belongs to no collection.
        /// </summary>
        [JsonProperty("belongs_to_collection")]
        public BelongsToCollection BelongsToCollection { get; set; }
        [JsonProperty("credits")]
        public TmdbCredits Credits { get; set; }
        [JsonProperty("release_dates")]
        public TmdbReleaseDates ReleaseDates { get; set; }

        /// <summary>
        /// The date of the first theatrical release in the country of the language ("fr-FR" → FR), else the primary release date
        /// </summary>
        public DateTime? GetReleaseDate(string language)
        {
            // Only a name such as "fr-FR" yields a country, from characters 3 and 4 ("FR"). "fr"
            // or "zh-Hant-TW" yield none and go straight to the fallback.
            var country = language != null && language.Length == 5 ? language.Substring(3, 2) : null;
            if (country != null && ReleaseDates?.Results != null)
            {
                // Types 2 and 3 are limited and regular theatrical releases. An earlier premiere
                // (type 1) in the same country is skipped, so the theatrical date wins.
                // Unparseable dates are dropped, and the earliest date left is kept.
                var local = ReleaseDates.Results
                    .Where(r => string.Equals(r.Country, country, StringComparison.OrdinalIgnoreCase) && r.ReleaseDates != null)
                    .SelectMany(r => r.ReleaseDates)
                    .Where(d => d.Type == 2 || d.Type == 3)
                    .Select(d => TmdbReleaseDate.Parse(d.ReleaseDate))
                    .Where(d => d.HasValue)
                    .OrderBy(d => d.Value)
                    .FirstOrDefault();
                // With no local theatrical date the code falls through to the primary date, which
                // may belong to another country.
                if (local.HasValue)
                    return local;
            }
            // A null or unparseable primary date gives null.
            return TmdbReleaseDate.Parse(ReleaseDate);
        }
    }

    public class TmdbReleaseDates
    {
        [JsonProperty("results")]
        public TmdbReleaseDateCountry[] Results { get; set; }
    }

    public class TmdbReleaseDateCountry
    {
        [JsonProperty("iso_3166_1")]
        public string Country { get; set; }
        [JsonProperty("release_dates")]
        public TmdbReleaseDate[] ReleaseDates { get; set; }
    }

    public class TmdbReleaseDate
    {
        [JsonProperty("certification")]
        public string Certification { get; set; }
        /// <summary>ISO 8601 date and time ("2019-04-24T00:00:00.000Z")</summary>
        [JsonProperty("release_date")]
        public string ReleaseDate { get; set; }
        /// <summary>1 premiere, 2 limited theatrical, 3 theatrical, 4 digital, 5 physical, 6 TV</summary>
        [JsonProperty("type")]
        public int Type { get; set; }

        /// <summary>
        /// The date part of "yyyy-MM-dd" or "yyyy-MM-ddTHH:mm:ss.fffZ"
        /// </summary>
        public static DateTime? Parse(string value)
        {
            // Fewer than ten characters cannot hold yyyy-MM-dd, so the result is null without
            // parsing.
            if (string.IsNullOrWhiteSpace(value) || value.Length < 10)
                return null;
            DateTime date;
            // Only the first ten characters are parsed, so the time and the "Z" are dropped. The
            // result is DateTimeKind.Unspecified, not UTC.
            if (DateTime.TryParseExact(value.Substring(0, 10), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date;
            return null;
        }
    }
}
