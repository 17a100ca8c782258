using Newtonsoft.Json;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    public class TmdbSearchTvShowPage
    {
        public int ActualPage { get; set; }
        public TmdbSearchTvShow[] Results { get; set; }
        public int TotalPages { get; set; }
        public int TotalResults { get; set; }
    }
}
