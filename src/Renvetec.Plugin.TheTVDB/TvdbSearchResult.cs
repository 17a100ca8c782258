/*
 * Binds the hits of a series search onto TvdbSearchResult, and TvdbSearchResultsContainer turns
 * the whole "data" array into SearchResultEntity objects in response order. Only id, name, poster
 * and the year taken from FirstAired reach each entity; overview, banner, network and status are
 * dropped.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Renvetec.Common;

using Renvetec.Common.Scrap;

namespace Renvetec.Plugin.TheTVDB
{
    public class TvdbSearchResult
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("seriesName")]
        public string SeriesName { get; set; }

        [JsonProperty("aliases")]
        public object[] Aliases { get; set; }

        [JsonProperty("overview")]
        public string Overview { get; set; }

        [JsonProperty("banner")]
        public string Banner { get; set; }

        [JsonProperty("firstAired")]
        public string FirstAired { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("network")]
        public string Network { get; set; }

        [JsonProperty("slug")]
        public string Slug { get; set; }

        [JsonProperty("poster")]
        public string Poster { get; set; }




        /// <summary>
        /// Same year rule as in TvdbDetailsResult: "1999-01-10" gives "1999", and a null or shorter
        /// FirstAired gives "".
        /// </summary>
        public SearchResultEntity toSearchResultEntity()
        {
            var result = new SearchResultEntity
            {
                Id = Id.ToString(),
                ItemType = Api.Common.ItemType.TVShow,
                Poster = Poster,
                Title = SeriesName,
                Year = FirstAired?.Length >= 4? FirstAired?.Substring(0,4) : ""
            };

            return result;
        }
    }

    //Made to adapt the result of the web api to our own structure
    public class TvdbSearchResultsContainer
    {
        [JsonProperty("data")]
        public TvdbSearchResult[] Series;

        /// <summary>
        /// Starting with an empty array means a response without a "data" key still yields no hits
        /// rather than null.
        /// </summary>
        public TvdbSearchResultsContainer()
        {
            Series = new TvdbSearchResult[0];
        }

        public SearchResultEntity[] toSearchResultEntities()
        {
            var result = new List<SearchResultEntity>();

            // An explicit null "data" in the JSON still overwrites the constructor's empty array,
            // so this check is needed; it returns an empty array.
            if (Series == null)
                return result.ToArray();
            
            foreach (var item in Series)
                result.Add(item.toSearchResultEntity());

            return result.ToArray();
        }
    }
}
