/*
 * One entry of the posters or backdrops list of a TMDB images answer, mapped by Json.NET. FilePath
 * is relative to the TMDB image server. Iso639_1 is the language of the text on the picture, or
 * null.
 */
using Newtonsoft.Json;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    /// <summary>
    /// One picture of the images answers (posters, backdrops, stills)
    /// </summary>
    public class Image
    {
        [JsonProperty("file_path")]
        public string FilePath { get; set; }
        [JsonProperty("iso_639_1")]
        public string Iso639_1 { get; set; }
        [JsonProperty("aspect_ratio")]
        public decimal AspectRatio { get; set; }
        [JsonProperty("width")]
        public int Width { get; set; }
        [JsonProperty("height")]
        public int Height { get; set; }
        [JsonProperty("vote_average")]
        public decimal VoteAverage { get; set; }
        [JsonProperty("vote_count")]
        public int VoteCount { get; set; }
    }
}
