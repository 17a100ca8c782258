/*
 * Deserialises the still images TMDB returns for one episode, together with that episode's id;
 * Stills stays null if the response has no stills key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    /// <summary>
    /// Answer of tv/{id}/season/{n}/episode/{m}/images
    /// </summary>
    public class TmdbTvShowEpisodeContainer
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("stills")]
        public List<Image> Stills { get; set; }
    }
}
