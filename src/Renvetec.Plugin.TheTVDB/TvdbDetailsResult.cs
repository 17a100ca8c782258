/*
 * Newtonsoft attributes bind the "data" object of a series-details response onto
 * TvdbDetailsResult, and TvdbDetailsResultsContainer pairs that object with any "errors" block.
 * Two methods then project the details into the host's own types. toSearchResultEntity builds a
 * search hit the same way TvdbSearchResult does. toITVShow fills a show created by the supplied
 * INfoFactory. Poster and EpisodesSummary carry no JsonProperty attribute, unlike every other
 * property here.
 */
using Newtonsoft.Json;
using Renvetec.Common.Scrap;

namespace Renvetec.Plugin.TheTVDB
{
    public class TvdbDetailsResult
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("seriesId")]
        public string SeriesId { get; set; }

        [JsonProperty("seriesName")]
        public string SeriesName { get; set; }

        [JsonProperty("aliases")]
        public string[] Aliases { get; set; }

        [JsonProperty("imdbId")]
        public string ImdbId { get; set; }

        [JsonProperty("zap2itId")]
        public string Zap2ItId { get; set; }

        [JsonProperty("slug")]
        public string Slug { get; set; }

        [JsonProperty("firstAired")]
        public string FirstAired { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("airsDayOfWeek")]
        public string AirsDayOfWeek { get; set; }

        [JsonProperty("airsTime")]
        public string AirsTime { get; set; }

        [JsonProperty("network")]
        public string Network { get; set; }

        [JsonProperty("networkId")]
        public string NetworkId { get; set; }

        [JsonProperty("overview")]
        public string Overview { get; set; }

        [JsonProperty("genre")]
        public string[] Genre { get; set; }

        [JsonProperty("banner")]
        public string Banner { get; set; }

        [JsonProperty("runtime")]
        public string Runtime { get; set; }

        [JsonProperty("rating")]
        public string Rating { get; set; }

        [JsonProperty("siteRating")]
        public long SiteRating { get; set; }

        [JsonProperty("siteRatingCount")]
        public long SiteRatingCount { get; set; }

        [JsonProperty("added")]
        public string Added { get; set; }

        [JsonProperty("lastUpdated")]
        public long LastUpdated { get; set; }

        public string Poster { get; set; }
        public TvdbEpisodesSummary EpisodesSummary { get; set; }



        /// <summary>
        /// Year is the first four characters of FirstAired when it has at least four, e.g.
        /// "2005-09-13" gives "2005". A null FirstAired makes the length test null, which compares
        /// false, so the year becomes "" just as for a shorter string.
        /// </summary>
        public SearchResultEntity toSearchResultEntity()
        {
            var result = new SearchResultEntity
            {
                Id = Id.ToString(),
                Title = SeriesName,
                ItemType = Api.Common.ItemType.TVShow,
                Poster = Poster,
                Year = FirstAired?.Length >= 4 ? FirstAired?.Substring(0,4) : ""
            };

            return result;
        }


        /// <summary>
        /// nfoFactory is dereferenced at once, so it must not be null. Only Id, ImdbId, SeriesName,
        /// FirstAired and the Rating string are copied; aliases, overview, genres, network and
        /// runtime do not reach the show.
        /// </summary>
        public Common.Core.ITVShow toITVShow(Common.Core.INfoFactory nfoFactory)
        {
            var showInfo = nfoFactory.CreateTVShow();
            showInfo.Id = Id.ToString();
            showInfo.ImdbId = ImdbId;
            showInfo.Title = SeriesName;
            showInfo.Premiered = FirstAired;
            showInfo.Rating = Rating;

            // These three are set to empty strings explicitly, so whatever the factory put in them
            // is replaced.
            showInfo.EpisodeGuide = "";
            showInfo.Language = "";
            showInfo.Studio = "";

            return showInfo;
        }
    }



    //Made to adapt the result of the web api to our own structure
    public class TvdbDetailsResultsContainer
    {
        /// <summary>
        /// Both properties are nullable references; a response may carry data, errors or both.
        /// </summary>
        [JsonProperty("data")]
        public TvdbDetailsResult Data { get; set; }

        [JsonProperty("errors")]
        public TvdbErrors Errors { get; set; }
    }
}
