/*
 * Serves media-detail, title-list and CSV-export requests against a repository scoped to one user
 * and one collection. Get requires the settings, the item and its video row to exist. It then
 * copies stored metadata into a Media object, along with two technical-info views: the stored one
 * and the TrueMediaInfo row. For TV episodes it also copies the season, the episode, the show
 * title and the parent show's animated-background fields. The two GetTechnicalInfo overloads turn
 * either source into the same TechnicalInfo shape, returning null for a missing row. Each public
 * method disposes its repository before returning.
 */
using System;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using Renvetec.Models.Common;
using ItemType = Renvetec.Models.Common.ItemType;
using System.Linq;
using ServiceStack.Text;
using System.Threading.Tasks;
using ServiceStack;

namespace Renvetec.Api.Handlers
{
    public class MediaRequestHandler
    {
        /// <summary>
        /// Early returns leave MediaInfo as an empty Media with only the error code set; the using
        /// block disposes the repository on every path.
        /// </summary>
        public async Task<MediaResult> Get(MediaRequest mediaRequest, Guid userId)
        {
            var userPaths = new UserPaths(userId, mediaRequest.Collection);
            using (var repository = new Repository(userPaths))
            {
                var mediaResult = new MediaResult();
                mediaResult.MediaInfo = new Media();

                var settings = repository.SettingsRepository.GetSettings();
                // Missing settings are reported before any item lookup, so the collection must be
                // configured for a detail request to succeed.
                if (settings == null)
                {
                    mediaResult.ErrorCode = ErrorCode.SettingsNotFound;
                    return mediaResult;
                }
                var dbItem = repository.ItemRepository.GetItem(mediaRequest.Id);
                if (dbItem == null)
                {
                    mediaResult.ErrorCode = ErrorCode.NotFound;
                    return mediaResult;
                }
                // The video row is loaded by the item's Id; an item without one is reported as
                // NotFound, the same as a missing item.
                var dbVideo = repository.ItemRepository.GetLoadVideo(dbItem.Id);
                if (dbVideo == null)
                {
                    mediaResult.ErrorCode = ErrorCode.NotFound;
                    return mediaResult;
                }
                mediaResult.MediaInfo.Path = dbVideo.Path;
                mediaResult.MediaInfo.Synopsis = dbVideo.Synopsis;
                // Stored as pipe-joined text: "A|B" becomes ["A","B"]; a null column leaves the
                // array unset.
                if (dbVideo.Actors != null)
                    mediaResult.MediaInfo.Actors = dbVideo.Actors.Split('|').ToArray();
                if (dbVideo.Directors != null)
                    mediaResult.MediaInfo.Directors = dbVideo.Directors.Split('|').ToArray();
                mediaResult.MediaInfo.TechnicalInfo = GetTechnicalInfo(dbVideo);
                // Looked up by the requested Id; when no row exists TrueTechnicalInfo is null
                // while TechnicalInfo still holds the stored values.
                var trueMediaInfo = repository.VideoRepository.GetTrueMediaInfos(mediaRequest.Id);
                mediaResult.MediaInfo.TrueTechnicalInfo = GetTechnicalInfo(trueMediaInfo);
                mediaResult.MediaInfo.Rating100 = dbVideo.Rating100;
                // Aired is sent as DateTime ticks and stays at its default when the stored date is
                // null.
                if (dbVideo.Aired.HasValue)
                    mediaResult.MediaInfo.Aired = dbVideo.Aired.Value.Ticks;
                mediaResult.MediaInfo.Poster = dbItem.PosterHash;
                if (dbItem.Type == ItemType.TVShowEpisode)
                {
                    mediaResult.MediaInfo.Season = repository.ItemRepository.GetSeasonPositionTvShowfromEpisode(dbVideo.Id);
                    var episodePosition = repository.ItemRepository.GetEpisodePositionfromEpisode(dbVideo.Id);
                    mediaResult.MediaInfo.Episode = episodePosition;

                    // The animated-background settings are read from the parent show's item, not
                    // from the episode itself.
                    var tvshowId = repository.ItemRepository.GetTvShowIdFromEpisodeId(dbItem.Id);
                    var tvshow = repository.ItemRepository.GetItem(tvshowId);
                    mediaResult.MediaInfo.AnimatedBackgroundId = tvshow.AnimatedBackgroundId;
                    mediaResult.MediaInfo.LastTimeAnimatedBackgroundChecked = tvshow.LastTimeAnimatedBackgroundChecked.Ticks;
                    mediaResult.MediaInfo.IsAnimatedBackgroundEnabled = tvshow.IsAnimatedBackgroundEnabled;                    
                }

                mediaResult.MediaInfo.Id = dbItem.Id;
                mediaResult.MediaInfo.Title = dbItem.Title;
                mediaResult.MediaInfo.AdditionalItem = (Renvetec.Api.Common.AdditionalItemType)dbItem.AdditionalItem;
                mediaResult.MediaInfo.Background = dbItem.BackgroundHash;

                // Documentary maps to Custom; any other item type leaves Type at its default
                // value.
                switch (dbItem.Type)
                {
                    case ItemType.Movie:
                        mediaResult.MediaInfo.Type = Common.MediaType.Movie;
                        break;
                    case ItemType.TVShowEpisode:
                        mediaResult.MediaInfo.Type = Common.MediaType.TVShowEpisode;
                        break;
                    case ItemType.Documentary:
                        mediaResult.MediaInfo.Type = Common.MediaType.Custom;
                        break;
                    default:
                        break;
                }

                mediaResult.MediaInfo.SeenState = EnumHelper.To<Renvetec.Api.Common.SeenState>(dbItem.SeenState);
                // The show title is fetched by the episode's item Id, whereas the season and
                // episode positions above used the video Id.
                if (dbItem.Type == ItemType.TVShowEpisode)
                    mediaResult.MediaInfo.TvShowName = repository.ItemRepository.GetTitleTvShowfromEpisode(dbItem.Id);

                return mediaResult;
            }
        }

        /// <summary>
        /// Copies the stored, plainly named values; the overload below takes the same fields from
        /// their True-prefixed counterparts.
        /// </summary>
        private TechnicalInfo GetTechnicalInfo(Video dbVideo)
        {
            if (dbVideo == null)
                return null;
            return new TechnicalInfo()
            {
                Container = dbVideo.Container,
                Runtime = dbVideo.Runtime,
                VideoAspectRatio = dbVideo.VideoAspectRatio,
                VideoFramerate = dbVideo.VideoFramerate,
                VideoCodec = dbVideo.VideoCodec,
                VideoColorDepth = dbVideo.VideoColorDepth,
                VideoDefinition = dbVideo.VideoDefinition,
                AudioChannels = dbVideo.AudioChannels,
                AudioCodec = dbVideo.AudioCodec,
                AudioFormatProfile = dbVideo.AudioFormatProfile,
                AudioLanguages = dbVideo.AudioLanguages,
                Subtitles = dbVideo.Subtitles,
                HDR = dbVideo.HDR
            };
        }


        private TechnicalInfo GetTechnicalInfo(TrueMediaInfo trueMediaInfo)
        {
            if (trueMediaInfo == null)
                return null;
            return new TechnicalInfo()
            {
                Container = trueMediaInfo.TrueContainer,
                Runtime = trueMediaInfo.TrueRuntime,
                VideoAspectRatio = trueMediaInfo.TrueVideoAspectRatio,
                VideoFramerate = trueMediaInfo.TrueVideoFramerate,
                VideoCodec = trueMediaInfo.TrueVideoCodec,
                VideoColorDepth = trueMediaInfo.TrueVideoColorDepth,
                VideoDefinition = trueMediaInfo.TrueVideoDefinition,
                AudioChannels = trueMediaInfo.TrueAudioChannels,
                AudioCodec = trueMediaInfo.TrueAudioCodec,
                AudioFormatProfile = trueMediaInfo.TrueAudioFormatProfile,
                AudioLanguages = trueMediaInfo.TrueAudioLanguages,
                Subtitles = trueMediaInfo.TrueSubtitles,
                HDR = trueMediaInfo.TrueHDR
            };
        }

        public GetMediaTitlesResult GetTitles(GetMediaTitlesRequest getMediaTitlesRequest)
        {
            var mediaTitlesResult = new GetMediaTitlesResult();
            // ServerError is the starting code and is replaced by Success only after the title
            // list has been read.
            mediaTitlesResult.ErrorCode = ErrorCode.ServerError;

            var userPaths = new UserPaths(getMediaTitlesRequest.AuthKey, getMediaTitlesRequest.Collection);
            using (var repository = new Repository(userPaths))
            {
                mediaTitlesResult.Titles = repository.ItemRepository.GetAllItemsTitle();
                mediaTitlesResult.ErrorCode = ErrorCode.Success;
            }
            return mediaTitlesResult;
        }


        public GetMediaCsvResult GenerateCsv(GetMediaCsvRequest getMediaCsvRequest)
        {
            var getMediaCsvResult = new GetMediaCsvResult();

            var userPaths = new UserPaths(getMediaCsvRequest.AuthKey, getMediaCsvRequest.Collection);
            using (var repository = new Repository(userPaths))
            {
                // The CSV text comes entirely from the repository; no error code is set here, so
                // the result keeps its default.
                getMediaCsvResult.Data = repository.ItemRepository.GenerateCsv();
            }
            return getMediaCsvResult;
        }
    }
}
