using Newtonsoft.Json;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    public class TmdbGenre
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The reference of the genre in the categories (Category.TmdbRef)
        /// </summary>
        public string ToCategoryRef()
        {
            // Id 28 gives "TMDB_28".
            return "TMDB_" + Id;
        }
    }
}
