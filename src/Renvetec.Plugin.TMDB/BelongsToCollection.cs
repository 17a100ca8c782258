using Newtonsoft.Json;

namespace Renvetec.Plugin.TMDB
{
    /// <summary>
    /// The "belongs_to_collection" of a TMDB movie: the saga the movie is part of
    /// </summary>
    public class BelongsToCollection
    {
        /// <summary>
        /// Kept as text; the JSON number is read into it as a string.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("poster_path")]
        public string PosterPath { get; set; }
        [JsonProperty("backdrop_path")]
        public string BackdropPath { get; set; }
    }
}
