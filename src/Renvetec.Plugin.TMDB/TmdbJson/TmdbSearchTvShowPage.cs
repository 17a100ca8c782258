/*
 * Deserialises one page of a TMDB TV search, carrying the page number and the overall page and
 * result totals alongside that page's TmdbSearchTvShow entries.
 */
using Newtonsoft.Json;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    /// <summary>
    /// One page of search/tv
    /// </summary>
    public class TmdbSearchTvShowPage
    {
        [JsonProperty("page")]
        public int ActualPage { get; set; }
        [JsonProperty("results")]
        public TmdbSearchTvShow[] Results { get; set; }
        [JsonProperty("total_pages")]
        public int TotalPages { get; set; }
        [JsonProperty("total_results")]
        public int TotalResults { get; set; }
    }
}
