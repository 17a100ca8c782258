/*
 * Json.NET shape of a TMDB collection answer. Parts holds the collection's movies in the
 * search-result shape, so runtime, credits and genres are not filled for them.
 */
using Newtonsoft.Json;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    /// <summary>
    /// Answer of collection/{id}
    /// </summary>
    public class TmdbCollection
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("overview")]
        public string Overview { get; set; }
        [JsonProperty("poster_path")]
        public string PosterPath { get; set; }
        [JsonProperty("backdrop_path")]
        public string BackdropPath { get; set; }
        [JsonProperty("parts")]
        public TmdbSearchMovie[] Parts { get; set; }
    }
}
