using Newtonsoft.Json;

namespace Renvetec.Plugin.TheTVDB
{
    //Made to adapt the result of the web api to our own structure
    public class TvdbToken
    {
        /// <summary>
        /// Only token is mapped. Json.NET skips other response members by default.
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
