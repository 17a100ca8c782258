/*
 * Shapes that Newtonsoft.Json reads TMDB's video list answer into: the "results" array becomes a
 * list of TmdbVideo, and each JSON field is mapped by its JsonProperty name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renvetec.Plugin.TMDB
{
    /// <summary>
    /// The videos (trailers, teasers...) of a movie or a TV show
    /// </summary>
    public class TmdbVideos
    {
        [JsonProperty("results")]
        public List<TmdbVideo> Results { get; set; }
    }

    public class TmdbVideo
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("iso_639_1")]
        public string Iso6391 { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("site")]
        public string Site { get; set; }

        /// <summary>
        /// When the answer has no "size" field, Size keeps its default of 0.
        /// </summary>
        [JsonProperty("size")]
        public int Size { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
