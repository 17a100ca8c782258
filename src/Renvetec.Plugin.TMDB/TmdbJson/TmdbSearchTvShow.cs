/*
 * Holds one TV show entry from a TMDB search response, filled by Newtonsoft.Json through the
 * JsonProperty names. It converts itself into the application's generic SearchResultEntity, tagged
 * as a TMDB TV show, with the poster link built from the relative poster path.
 */
using Newtonsoft.Json;
using Renvetec.Api.Common;
using Renvetec.Common.Scrap;
using Renvetec.Models.Common;
using ItemType = Renvetec.Api.Common.ItemType;
using ScraperName = Renvetec.Models.Common.ScraperName;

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
            searchResultEntity.Poster = TmdbSettings.ImageUri(TmdbSettings.PosterSearchSize, PosterPath);
            searchResultEntity.Title = Name;
            // Year is the first four characters of the date, so "2008-01-20" gives "2008"; a null
            // or shorter date gives an empty string rather than null.
            searchResultEntity.Year = FirstAirDate?.Length >= 4 ?  FirstAirDate?.Substring(0, 4) : "";
            searchResultEntity.ScraperName = ScraperName.Tmdb;
            return searchResultEntity;
        }
    }
}
