/*
 * Json.NET shape of the TMDB images answers. A list the answer omits stays null, so readers must
 * check before use.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    /// <summary>
    /// Answer of movie/{id}/images, tv/{id}/images, tv/{id}/season/{n}/images and collection/{id}/images
    /// </summary>
    public class TmdbImages
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("posters")]
        public List<Image> Posters { get; set; }
        [JsonProperty("backdrops")]
        public List<Image> Backdrops { get; set; }
    }
}
