/*
 * Wraps a JSON response that holds a data array of actors and an errors object.
 */
using Newtonsoft.Json;

namespace Renvetec.Plugin.TheTVDB.Models.Actors
{
    class TheTvdbActorContainer
    {
        [JsonProperty("data")]
        public TheTvdbActor[] Data { get; set; }

        [JsonProperty("errors")]
        public TvdbErrors Errors { get; set; }
    }
}
