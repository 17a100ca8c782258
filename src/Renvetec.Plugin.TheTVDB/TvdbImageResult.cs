/*
 * Binds image records of the series database onto TvdbImageResult and converts each into a
 * PictureResult with full URLs, a rating, a season and a picture type. TvdbImageResultsContainer
 * applies that conversion to every image in the response's "data" array. Language has no JSON
 * attribute, unlike the other fields.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renvetec.Plugin.TheTVDB
{
    public class TvdbImageResult
    {
        /// <summary>
        /// The language of the picture.
        /// </summary>
        public string Language { get; set; }

        #region JSON PROPERTIES
		
        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("keyType")]
        public string KeyType { get; set; }

        [JsonProperty("languageId")]
        public int? LanguageId { get; set; }

        [JsonProperty("ratingsInfo")]
        public RatingsInfo RatingsInfo { get; set; }

        [JsonProperty("resolution")]
        public string Resolution { get; set; }

        [JsonProperty("subKey")]
        public string SubKey { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        #endregion










        /// <summary>
        /// RatingsInfo must be non-null because its Average is read directly. A null Average gives
        /// rating 0; otherwise the long value is stored as a float. ScraperPriority and Episode are
        /// not set.
        /// </summary>
        public PictureResult toPictureResult()
        {
            var result = new PictureResult();
            result.PreviewUri = $"http://thetvdb.com/banners/{Thumbnail}";
            result.Rating = RatingsInfo.Average != null ? (long)RatingsInfo.Average : 0;
            result.Season = 0;
            result.Uri = $"http://thetvdb.com/banners/{FileName}";
            result.CulturesName = new string[] { Language };

            // Season starts at 0 and changes only for "poster" and "season" keys whose SubKey
            // parses as an int, e.g. SubKey "2" gives Season 2 and "abc" keeps 0. "fanart" becomes
            // a backdrop. Every other key, including a null KeyType, falls to default and becomes
            // a season-0 poster.
            switch (KeyType)
            {
                case "poster":
                case "season":
                    result.PictureType = Common.Core.PictureType.Poster;

                    int seasonNumber;
                    if (int.TryParse(SubKey, out seasonNumber))
                        result.Season = seasonNumber;
                    break;

                case "fanart":
                    result.PictureType = Common.Core.PictureType.Backdrop;
                    break;

                default:
                    result.PictureType = Common.Core.PictureType.Poster;
                    break;
            }

            return result;
        }
    }

    public class RatingsInfo
    {
        [JsonProperty("average")]
        public long? Average { get; set; }

        [JsonProperty("count")]
        public long? Count { get; set; }
    }

    //Made to adapt the result of the web api to our own structure
    public class TvdbImageResultsContainer
    {
        [JsonProperty("data")]
        public TvdbImageResult[] Images { get; set; }

        [JsonProperty("errors")]
        public TvdbErrors Errors { get; set; }

        /// <summary>
        /// A null Images array gives an empty list instead of throwing. Otherwise the list holds
        /// one picture per image, in response order.
        /// </summary>
        public List<PictureResult> toPictureResults()
        {
            var result = new List<PictureResult>();

            if (Images == null)
                return result;

            foreach (var image in Images)
                result.Add(image.toPictureResult());
            
            return result;
        }
    }
}
