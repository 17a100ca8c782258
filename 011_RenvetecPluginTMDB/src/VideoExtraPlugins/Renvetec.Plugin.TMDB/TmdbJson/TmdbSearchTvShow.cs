using Newtonsoft.Json;
using Renvetec.Api.Common;
using Renvetec.Common.Scrap;
using Renvetec.Models.Common;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    public class TmdbSearchTvShow
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("overview")]
        public string Overview { get; set; }
        [JsonProperty("first_air_date")]
        public string FirstAirDate { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("poster_path")]
        public string PosterPath { get; set; }

        public SearchResultEntity toSearchResultEntity()
        {
            SearchResultEntity searchResultEntity = new SearchResultEntity();
            searchResultEntity.Id = Id.ToString();
            searchResultEntity.ItemType = ItemType.TVShow;
            searchResultEntity.Poster = !string.IsNullOrWhiteSpace(PosterPath) ? "http://image.tmdb.org/t/p/w300"+PosterPath : null;
            searchResultEntity.Title = Name;
            searchResultEntity.Year = FirstAirDate?.Length >= 4 ?  FirstAirDate?.Substring(0, 4) : "";
            searchResultEntity.ScraperName = ScraperName.TMDB;
            return searchResultEntity;
        }
    }
}
