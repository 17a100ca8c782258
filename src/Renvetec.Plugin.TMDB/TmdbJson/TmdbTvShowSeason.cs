/*
 * Deserialises one TMDB season with its episode list. Id and SeasonNumber are strings here, unlike
 * the integer fields on episodes, so Newtonsoft.Json turns numeric JSON values into text, and
 * EpisodeCount is nullable so an absent count stays null.
 */
using Newtonsoft.Json;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    public class TmdbTvShowSeason
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("air_date")]
        public string AirDate { get; set; }
        [JsonProperty("episode_count")]
        public int? EpisodeCount { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("overview")]
        public string Overview { get; set; }
        [JsonProperty("poster_path")]
        public string PosterPath { get; set; }
        [JsonProperty("season_number")]
        public string SeasonNumber { get; set; }
        [JsonProperty("episodes")]
        public TmdbTvShowEpisode[] Episodes { get; set; }

        public string Language { get; set; }
    }
}
