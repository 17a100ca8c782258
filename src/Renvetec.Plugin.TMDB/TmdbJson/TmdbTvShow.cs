/*
 * Models the TV show details answer, with credits and external ids appended, as Newtonsoft.Json
 * fills it. The scraper reads names, dates, networks, genres, seasons, cast and ids from it.
 */
using Newtonsoft.Json;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    /// <summary>
    /// Answer of tv/{id}?append_to_response=credits,external_ids
    /// </summary>
    public class TmdbTvShow
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("original_name")]
        public string OriginalName { get; set; }
        [JsonProperty("overview")]
        public string Overview { get; set; }
        /// <summary>
        /// Kept as the raw string and copied unchanged to the premiered date of the NFO.
        /// </summary>
        [JsonProperty("first_air_date")]
        public string FirstAirDate { get; set; }
        [JsonProperty("vote_average")]
        public decimal VoteAverage { get; set; }
        [JsonProperty("poster_path")]
        public string PosterPath { get; set; }
        [JsonProperty("backdrop_path")]
        public string BackdropPath { get; set; }
        [JsonProperty("genres")]
        public TmdbGenre[] Genres { get; set; }
        [JsonProperty("networks")]
        public TmdbNetwork[] Networks { get; set; }
        /// <summary>
        /// GetTVShowEpisodes parses each entry's season number as an invariant integer and skips
        /// entries whose number does not parse.
        /// </summary>
        [JsonProperty("seasons")]
        public TmdbTvShowSeason[] Seasons { get; set; }
        [JsonProperty("credits")]
        public TmdbCredits Credits { get; set; }
        [JsonProperty("external_ids")]
        public TmdbExternalIds ExternalIds { get; set; }
    }

    public class TmdbNetwork
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class TmdbExternalIds
    {
        [JsonProperty("imdb_id")]
        public string ImdbId { get; set; }
        /// <summary>
        /// Nullable because the answer can carry no TVDB id. EpisodeGuide adds a tvdb entry only
        /// when it has a value, just as it drops a blank ImdbId.
        /// </summary>
        [JsonProperty("tvdb_id")]
        public int? TvdbId { get; set; }
    }
}
