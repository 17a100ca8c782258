/*
 * Binds the aired and DVD episode counts and season lists of a series, all kept as strings, and
 * TvdbEpisodeSummaryContainer pairs that summary with any "errors" block of the response.
 */
using Newtonsoft.Json;

namespace Renvetec.Plugin.TheTVDB
{


    public class TvdbEpisodesSummary
    {
        [JsonProperty("airedEpisodes")]
        public string AiredEpisodes { get; set; }

        [JsonProperty("airedSeasons")]
        public string[] AiredSeasons { get; set; }

        [JsonProperty("dvdEpisodes")]
        public string DvdEpisodes { get; set; }

        [JsonProperty("dvdSeasons")]
        public string[] DvdSeasons { get; set; }
    }

    //Made to adapt the result of the web api to our own structure
    public class TvdbEpisodeSummaryContainer
    {
        [JsonProperty("data")]
        public TvdbEpisodesSummary Data { get; set; }

        [JsonProperty("errors")]
        public TvdbErrors Errors { get; set; }
    }

}
