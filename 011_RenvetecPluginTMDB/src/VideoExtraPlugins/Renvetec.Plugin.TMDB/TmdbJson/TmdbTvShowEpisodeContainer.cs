using Newtonsoft.Json;
using System.Collections.Generic;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    public class TmdbTvShowEpisodeContainer
    {
        public int Id { get; set; }

        public List<Image> Stills { get; set; }
    }
}
