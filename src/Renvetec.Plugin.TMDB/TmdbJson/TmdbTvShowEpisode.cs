/*
 * Holds one TMDB episode record deserialised by Newtonsoft.Json and turns it into the
 * application's models. The outputs are a full ITvEpisode built through an INfoFactory, an
 * error-only ITvEpisode, a plain Episode, or a season and episode pair. Both ITvEpisode
 * conversions take the factory as an argument, so the caller decides which concrete episode and
 * actor objects are produced.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Renvetec.Api.Common;
using Renvetec.Common;
using Renvetec.Common.Core;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    public class TmdbTvShowEpisode
    {
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("season_number")]
        public int? SeasonNumber { get; set; }
        [JsonProperty("episode_number")]
        public int? EpisodeNumber { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("air_date")]
        public string AirDate { get; set; }
        [JsonProperty("guest_stars")]
        public TmdbCast[] GuestStars { get; set; }
        [JsonProperty("crew")]
        public TmdbCrew[] Crew { get; set; }
        [JsonProperty("overview")]
        public string Overview { get; set; }
        [JsonProperty("production_code")]
        public string ProductionCode { get; set; }
        [JsonProperty("still_path")]
        public string StillPath { get; set; }
        [JsonProperty("vote_average")]
        public decimal VoteAverage { get; set; }
        [JsonProperty("vote_count")]
        public int VoteCount { get; set; }

        public object Language { get; set; }
        /// <summary>
        /// Used by toITvEpisode as the show id when no tvShowId argument is passed.
        /// </summary>
        public string TvShowId { get; set; }

        /// <summary>
        /// Builds a complete episode; a null or empty tvShowId argument falls back to the TvShowId
        /// property, and Error is set to null so the result does not read as failed.
        /// </summary>
        public ITvEpisode toITvEpisode(INfoFactory nfoFactory, string tvShowId = null)
        {
            ITvEpisode episode = nfoFactory.CreateEpisode();
            episode.TvShowId = string.IsNullOrEmpty(tvShowId) ? TvShowId : tvShowId;
            episode.Title = Name;
            // A missing number becomes an empty string here, because ToString on a Nullable
            // without a value returns an empty string.
            episode.Season = SeasonNumber.ToString();
            episode.Episode = EpisodeNumber.ToString();
            episode.Aired = AirDate;
            if (Crew != null)
            {
                // Only non-null crew members whose Job is exactly "Director" and who have a name
                // are added; the comparison is case-sensitive.
                episode.Directors.AddRange(Crew.Where(c => c != null && c.Job == "Director" && !string.IsNullOrEmpty(c.Name)).Select(c => c.Name).ToList());
            }
            episode.Picture = TmdbSettings.ImageUri(TmdbSettings.StillSize, StillPath);
            episode.Plot = Overview;
            episode.Rating10 = VoteAverage;

            if (GuestStars != null) {
                // Guest stars that are null or have no name are skipped; each one kept becomes an
                // actor with its character as role and a profile image link.
                foreach (TmdbCast actor in GuestStars)
                {
                    if (actor != null && !string.IsNullOrEmpty(actor.Name))
                    {
                        var guest = nfoFactory.CreateActor(actor.Name);
                        guest.Role = actor.Character;
                        guest.Thumb = TmdbSettings.ImageUri(TmdbSettings.ProfileSize, actor.ProfilePath);
                        episode.AddActor(guest);
                    }
                }
            }

            episode.Error = null;
            return episode;
        }

        /// <summary>
        /// Unlike toITvEpisode, missing numbers stay null here because of the null-conditional
        /// ToString.
        /// </summary>
        public SeasonEpisodeNumber GetSeasonEpisodeNumber()
        {
            SeasonEpisodeNumber sen1 = default(SeasonEpisodeNumber);
            sen1.Episode = EpisodeNumber?.ToString();
            sen1.Season = SeasonNumber?.ToString();
            return sen1;
        }
        /// <summary>
        /// True only when every content field is null; Id, StillPath, VoteAverage and VoteCount are
        /// not checked, so a record carrying just an id still counts as empty.
        /// </summary>
        public bool IsEmpty()
        {
            return SeasonNumber == null && EpisodeNumber == null && Name == null && AirDate == null && Overview == null && GuestStars == null
                && Crew == null && ProductionCode == null;
        }

        /// <summary>
        /// Ignores this instance's data and returns a fresh episode in which the text fields are
        /// null, the rating is 0 and only the error message is set.
        /// </summary>
        public ITvEpisode toErrorITvEpisode(INfoFactory nfoFactory, string errorMessage)
        {
            ITvEpisode err = nfoFactory.CreateEpisode();
            err.TvShowId = null;
            err.Title = null;
            err.Season = null;
            err.Episode = null;
            err.Aired = null;
            err.Picture = null;
            err.Plot = null;
            err.Rating10 = 0;
            err.Error = errorMessage;
            return err;
        }

        /// <summary>
        /// Missing numbers become -1, so a record with no season number yields SeasonNumber -1.
        /// </summary>
        public Episode toEpisode()
        {
            Episode episode = new Episode() { EpisodeName = Name};
            episode.EpisodeNumber = EpisodeNumber ?? -1;
            episode.SeasonNumber = SeasonNumber ?? -1;
            return episode;
        }
    }
}
