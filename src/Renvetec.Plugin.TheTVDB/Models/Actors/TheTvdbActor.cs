/*
 * Holds one actor record that Json.NET fills from a JSON object, with each property bound to the
 * key named in its attribute. The timestamp fields stay raw strings, and the nullable numbers stay
 * null when their key is absent.
 */
using Newtonsoft.Json;

namespace Renvetec.Plugin.TheTVDB.Models.Actors
{
    public class TheTvdbActor
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("seriesId")]
        public long? SeriesId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("role")]
        public string Role { get; set; }

        [JsonProperty("sortOrder")]
        public long? SortOrder { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonProperty("imageAuthor")]
        public long? ImageAuthor { get; set; }

        [JsonProperty("imageAdded")]
        public string ImageAdded { get; set; }

        [JsonProperty("lastUpdated")]
        public string LastUpdated { get; set; }
    }
}
