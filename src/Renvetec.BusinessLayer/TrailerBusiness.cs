/*
 * GetTrailerMovie and GetTrailerTV only choose the TMDB path segment. GetTrailers maps the item to
 * its TV show when needed. Inside one repository scope, it reads the item's TMDB id and the
 * collection's two-letter language. It then queries the TMDB videos endpoint outside that scope
 * and keeps YouTube entries. A missing TMDB id gives NotFound with an empty list, and a null TMDB
 * response gives Success with an empty list.
 */
using System.Linq;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.Api.Common.Youtube;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Plugin.TMDB;
using Renvetec.ScraperIdsManagement;

namespace Renvetec.BusinessLayer
{
    /// <summary>
    /// The YouTube trailers of a movie or a TV show, from its videos on TMDB, in the language of the collection
    /// </summary>
    public static class TrailerBusiness
    {
        public static Task<TrailersResult> GetTrailerMovie(TrailersRequest trailersRequest)
        {
            return GetTrailers(trailersRequest, "movie");
        }

        public static Task<TrailersResult> GetTrailerTV(TrailersRequest trailersRequest)
        {
            return GetTrailers(trailersRequest, "tv");
        }

        private static async Task<TrailersResult> GetTrailers(TrailersRequest trailersRequest, string kind)
        {
            // The result starts as Success with an empty array, so the early return still carries
            // a non-null list.
            var result = new TrailersResult { ErrorCode = ErrorCode.Success, YoutubeTrailers = new YoutubeTrailerResult[0] };
            string tmdbId;
            string language;
            using (var repository = new Repository(new UserPaths(trailersRequest.AuthKey, trailersRequest.Collection)))
            {
                var itemId = trailersRequest.MediaId;
                if (kind == "tv")
                {
                    // An episode or a season shows the trailers of its TV show
                    var tvShowId = repository.ItemRepository.GetTvShowIdFromEpisodeId(itemId);
                    if (tvShowId == System.Guid.Empty)
                        tvShowId = repository.ItemRepository.GetTvShowIdFromSeasonId(itemId);
                    if (tvShowId != System.Guid.Empty)
                        itemId = tvShowId;
                }
                tmdbId = ScraperIdsController.Instance.GetIdsByItemId(repository, itemId)?.TmdbId;
                language = repository.SettingsRepository.GetCulture().TwoLetterISOLanguageName;
            }

            // Without a TMDB id no web request is made.
            if (string.IsNullOrEmpty(tmdbId))
            {
                result.ErrorCode = ErrorCode.NotFound;
                return result;
            }

            // The request asks for videos in the collection language, in English and without a
            // language. For example, language "fr" sends include_video_language "fr,en,null".
            var videos = await new TmdbWebApi(() => 7).GetAsync<TmdbVideos>(kind + "/" + tmdbId + "/videos",
                TmdbWebApi.P("language", language), TmdbWebApi.P("include_video_language", language + ",en,null"));
            // Only entries whose Site equals "YouTube" exactly pass, and their fields are copied
            // one to one.
            result.YoutubeTrailers = (videos?.Results ?? new System.Collections.Generic.List<TmdbVideo>())
                .Where(video => video.Site == "YouTube")
                .Select(video => new YoutubeTrailerResult { Id = video.Id, Iso6391 = video.Iso6391, Key = video.Key, Name = video.Name, Site = video.Site, Size = video.Size, Type = video.Type })
                .ToArray();
            return result;
        }
    }
}
