using Newtonsoft.Json;

namespace Renvetec.Plugin.TheTVDB
{
    //Made to adapt the result of the web api to our own structure
    public class TvdbErrors
    {
        /// <summary>
        /// Members absent from the response stay null, so null-check each one before reading it.
        /// </summary>
        [JsonProperty("invalidFilters")]
        public string[] InvalidFilters { get; set; }

        [JsonProperty("invalidLanguage")]
        public string InvalidLanguage { get; set; }

        [JsonProperty("invalidQueryParams")]
        public string[] InvalidQueryParams { get; set; }
    }
}
