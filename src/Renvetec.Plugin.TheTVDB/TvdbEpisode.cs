/*
 * Turns TheTVDB episode JSON into the host's ITvEpisode objects, built through an INfoFactory.
 * Newtonsoft fills TvdbEpisodesContainer with one page of TvdbEpisode records in Data, plus page
 * numbers in Links. The container converts each record in order through toITvEpisode. Actors
 * carries no explicit JSON key, and conversion adds any named entries it holds. An error variant
 * yields an episode that carries only a message, and IsEmpty lets callers spot a record with no
 * episode content.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Renvetec.Plugin.TheTVDB.Models.Actors;
using Renvetec.Common;
using Renvetec.Common.Core;

namespace Renvetec.Plugin.TheTVDB
{
    public class TvdbEpisode
    {
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("airedSeason")]
        public long? AiredSeason { get; set; }
        [JsonProperty("airedSeasonID")]
        public long? AiredSeasonId { get; set; }
        [JsonProperty("airedEpisodeNumber")]
        public long? AiredEpisodeNumber { get; set; }
        [JsonProperty("episodeName")]
        public string EpisodeName { get; set; }
        [JsonProperty("firstAired")]
        public string FirstAired { get; set; }
        [JsonProperty("guestStars")]
        public string[] GuestStars { get; set; }
        [JsonProperty("directors")]
        public string[] Directors { get; set; }
        [JsonProperty("writers")]
        public string[] Writers { get; set; }
        [JsonProperty("overview")]
        public string Overview { get; set; }
        [JsonProperty("language")]
        public object Language { get; set; }
        [JsonProperty("productionCode")]
        public string ProductionCode { get; set; }
        [JsonProperty("showUrl")]
        public string ShowUrl { get; set; }
        [JsonProperty("lastUpdated")]
        public long? LastUpdated { get; set; }
        [JsonProperty("dvdDiscid")]
        public string DvdDiscid { get; set; }
        [JsonProperty("dvdSeason")]
        public long? DvdSeason { get; set; }
        [JsonProperty("dvdEpisodeNumber")]
        public long? DvdEpisodeNumber { get; set; }
        [JsonProperty("dvdChapter")]
        public long? DvdChapter { get; set; }
        [JsonProperty("absoluteNumber")]
        public long? AbsoluteNumber { get; set; }
        [JsonProperty("filename")]
        public string Filename { get; set; }
        [JsonProperty("seriesId")]
        public string SeriesId { get; set; }
        [JsonProperty("lastUpdatedBy")]
        public string LastUpdatedBy { get; set; }
        [JsonProperty("airsAfterSeason")]
        public long? AirsAfterSeason { get; set; }
        [JsonProperty("airsBeforeSeason")]
        public long? AirsBeforeSeason { get; set; }
        [JsonProperty("airsBeforeEpisode")]
        public long? AirsBeforeEpisode { get; set; }
        [JsonProperty("imdbId")]
        public string ImdbId { get; set; }
        [JsonProperty("contentRating")]
        public string ContentRating { get; set; }
        [JsonProperty("thumbAuthor")]
        public long? ThumbAuthor { get; set; }
        [JsonProperty("thumbAdded")]
        public string ThumbAdded { get; set; }
        [JsonProperty("thumbWidth")]
        public string ThumbWidth { get; set; }
        [JsonProperty("thumbHeight")]
        public string ThumbHeight { get; set; }
        /// <summary>
        /// Unlike its neighbours this is not nullable, so a missing key leaves it at 0, which then
        /// flows straight into Rating10.
        /// </summary>
        [JsonProperty("siteRating")]
        public long SiteRating { get; set; }
        [JsonProperty("siteRatingCount")]
        public long? SiteRatingCount { get; set; }
        [JsonProperty("isMovie")]
        public long? IsMovie { get; set; }

        //Made for our scrapers
        public List<TheTvdbActor> Actors{get;set;}

        /// <summary>
        /// Copies the aired numbering, text fields and directors into a factory-made episode. It
        /// also adds actors and marks the result as successful by clearing Error.
        /// </summary>
        public ITvEpisode toITvEpisode(INfoFactory nfoFactory)
        {
            var episodeInfo = nfoFactory.CreateEpisode();
            episodeInfo.TvShowId = SeriesId;
            episodeInfo.Title = EpisodeName;
            // Nullable ToString gives an empty string when there is no value: AiredSeason 3
            // becomes "3", while null becomes "".
            episodeInfo.Season = AiredSeason.ToString();
            episodeInfo.Episode = AiredEpisodeNumber.ToString();
            episodeInfo.Aired = FirstAired;
            episodeInfo.Directors.AddRange(Directors);
            // The image path is appended to a fixed banner base; a null Filename interpolates as
            // empty, leaving just the base URL.
            episodeInfo.Picture = $"http://thetvdb.com/banners/{Filename}";
            episodeInfo.Plot = Overview;
            episodeInfo.Rating10 = SiteRating;

            // Actors may be unset, so it is checked first. Null entries and entries with a null or
            // empty Name are skipped, and each remaining name becomes one factory actor.
            if (Actors != null)
                foreach (TheTvdbActor actor in Actors)
                    if (actor != null && !string.IsNullOrEmpty(actor.Name))
                        episodeInfo.AddActor(nfoFactory.CreateActor(actor.Name));

            // Setting Error to null marks the result as a success, the counterpart of the message
            // set in toErrorITvEpisode.
            episodeInfo.Error = null;
            return episodeInfo;
        }

        /// <summary>
        /// Reads no fields of this instance, so it can be called on an empty or failed record.
        /// Content fields are blanked and Rating10 is zeroed. Directors is left as the factory
        /// created it.
        /// </summary>
        public ITvEpisode toErrorITvEpisode(INfoFactory nfoFactory, string errorMessage)
        {
            var episodeInfo = nfoFactory.CreateEpisode();
            episodeInfo.TvShowId = null;
            episodeInfo.Title = null;
            episodeInfo.Season = null;
            episodeInfo.Episode = null;
            episodeInfo.Aired = null;
            episodeInfo.Picture = null;
            episodeInfo.Plot = null;
            episodeInfo.Rating10 = 0;
            episodeInfo.Error = errorMessage;
            return episodeInfo;
        }

        /// <summary>
        /// Uses the same nullable-to-string conversion as toITvEpisode, so a missing season or
        /// episode comes back as an empty string.
        /// </summary>
        public SeasonEpisodeNumber GetSeasonEpisodeNumber()
        {
            SeasonEpisodeNumber result = new SeasonEpisodeNumber();
            result.Episode = AiredEpisodeNumber.ToString();
            result.Season = AiredSeason.ToString();
            return result;
        }

        /// <summary>
        /// Returns false as soon as any of these ten fields is set. Id, Overview, Filename, the
        /// ratings and the other fields are not checked, so a record holding only an Id and an
        /// overview still counts as empty.
        /// </summary>
        public bool IsEmpty()
        {
            if (AiredSeason != null ||
                AiredSeasonId != null ||
                AiredEpisodeNumber != null ||
                EpisodeName != null ||
                FirstAired != null ||
                GuestStars != null ||
                Directors != null ||
                Writers != null ||
                DvdSeason != null ||
                DvdEpisodeNumber != null)
                return false;
            return true;
        }
    }



    public class TvdbEpisodesContainer
    {
        [JsonProperty("links")]
        public TvdbEpisodesContainerLinks Links { get; set; }
        [JsonProperty("data")]
        public TvdbEpisode[] Data { get; set; }

        /// <summary>
        /// Keeps the order of Data, with one converted episode per element; a null Data yields an
        /// empty list rather than null.
        /// </summary>
        public List<ITvEpisode> toITvEpisodes(INfoFactory nfoFactory)
        {
            var result = new List<ITvEpisode>();

            if (Data != null)
                foreach (var episode in Data)
                    result.Add(episode.toITvEpisode(nfoFactory));
            
            return result;
        }
    }

    /// <summary>
    /// Page numbers for walking the episode list; each is nullable, so a JSON null or missing key
    /// leaves it null.
    /// </summary>
    public class TvdbEpisodesContainerLinks
    {
        [JsonProperty("first")]
        public int? First { get; set; }
        [JsonProperty("last")]
        public int? Last { get; set; }
        [JsonProperty("next")]
        public int? Next { get; set; }
        [JsonProperty("prev")]
        public int? Prev { get; set; }
    }
}
