/*
 * Answers movie, TV show, category and picture requests from The Movie Database web API through
 * one TmdbWebApi client, whose cache lifetime follows CacheDurationDays. Ids of movies and shows
 * are first turned into TMDB ids: numeric ids pass as they are, IMDb ids go through find, and ids
 * of other scrapers go through ScraperIdsController. The TMDB answer is then mapped onto NFO
 * objects from a lazily resolved INfoFactory, or onto search results, category references or
 * picture results. A null answer from the client counts as a failure and yields null, an empty
 * array or an error episode, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Common;
using Renvetec.Common.Core;
using Renvetec.Common.Scrap;
using Renvetec.Common.Scrap.Scraper;
using Renvetec.Common.Scrap.Scraper.Pictures;
using Renvetec.Plugin.TMDB.TmdbJson;
using Renvetec.ScraperIdsManagement;
using static Renvetec.Plugin.TMDB.TmdbWebApi;
using ApiItemType = Renvetec.Api.Common.ItemType;
using Episode = Renvetec.Api.Common.Episode;
using Group = Renvetec.Common.Core.Group;
using PictureType = Renvetec.Common.Core.PictureType;
using ScraperName = Renvetec.Models.Common.ScraperName;

namespace Renvetec.Plugin.TMDB
{
    /// <summary>
    /// Scraper of The Movie Database (web API v3): movies, TV shows and their episodes, genres (categories "TMDB_{genre id}"),
    /// pictures of movies, TV shows, seasons, episodes and sagas (TMDB collections).
    /// The API address, key and picture address come from the server settings (TmdbApiUrl, TmdbApiKey, TmdbImageUrl).
    /// </summary>
    public class TmdbScraper : IMovieScraper, ITvShowScraper, ICategoryScraper, IScraperPictures<Group>
    {
        public const ScraperName ConstName = ScraperName.Tmdb;

        /// <summary>After the Renvetec pictures (priority 0)</summary>
        private const int PicturesPriority = 1;

        /// <summary>
        /// GetImagesResults has a case for each of these types; any other type leaves its result
        /// empty.
        /// </summary>
        private static readonly ApiItemType[] SupportedItems =
        {
            ApiItemType.Movie, ApiItemType.TVShow, ApiItemType.TVShowSeason, ApiItemType.TVShowEpisode, ApiItemType.CustomGroup
        };

        private readonly TmdbWebApi _api;
        private INfoFactory _nfoFactory;

        public TmdbScraper()
        {
            // The client gets a lambda rather than the value, so each time it invokes it, it reads
            // the current CacheDurationDays, including a value set after construction.
            _api = new TmdbWebApi(() => CacheDurationDays);
        }

        public ScraperName Name
        {
            get { return ConstName; }
        }

        public int CacheDurationDays { get; set; } = 7;

        public int ScraperPicturesPriority
        {
            get { return PicturesPriority; }
        }

        public ApiItemType[] PicturesSupportedItems
        {
            get { return SupportedItems; }
        }

        /// <summary>
        /// Resolved on first use and then kept for the life of the scraper. Any exception from the
        /// service locator, for example when none is set up, falls back to building an NfoFactory
        /// directly.
        /// </summary>
        private INfoFactory NfoFactory
        {
            get
            {
                if (_nfoFactory == null)
                {
                    try
                    {
                        _nfoFactory = ServiceLocator.Current.GetInstance<INfoFactory>();
                    }
                    catch (Exception)
                    {
                        // No service locator (tests and tries)
                        _nfoFactory = new Renvetec.BusinessLayer.Models.Nfo.NfoFactory();
                    }
                }
                return _nfoFactory;
            }
        }

        #region Movies

        /// <summary>
        /// A blank title returns an empty array without making a request, while a failed request
        /// returns null, so callers must tell these two cases apart. Only the first results page is
        /// fetched.
        /// </summary>
        public async Task<SearchResultEntity[]> SearchMovieByTitleAsync(string title, string year, string language, bool includeAdult)
        {
            if (string.IsNullOrWhiteSpace(title))
                return new SearchResultEntity[0];

            var page = await _api.GetAsync<TmdbSearchMoviePage>("search/movie",
                P("query", title.Trim()),
                P("year", ValidYear(year)),
                P("language", language),
                P("include_adult", includeAdult ? "true" : "false"),
                P("page", "1"));
            if (page == null)
                return null;
            // Null entries are skipped, and a missing results array gives an empty array.
            return (page.Results ?? new TmdbSearchMovie[0]).Where(k => k != null).Select(k => k.toSearchResultEntity()).ToArray();
        }

        /// <summary>
        /// Accepts only a TMDB id or an IMDb id. Any other id, or an IMDb id that TMDB cannot
        /// match, returns null before any detail request is made.
        /// </summary>
        public async Task<IMovie> GetMovieDetailsAsync(string id, string language)
        {
            var tmdbId = await ToTmdbId(id, ApiItemType.Movie);
            if (tmdbId == null)
                return null;
            var movie = await GetMovie(tmdbId, language);
            if (movie == null)
                return null;

            var details = NfoFactory.CreateMovie();
            details.Id = movie.Id.ToString(CultureInfo.InvariantCulture);
            details.Language = language;
            details.ScraperName = ConstName;
            // A blank localized title falls back to the original title.
            details.Title = !string.IsNullOrWhiteSpace(movie.Title) ? movie.Title : movie.OriginalTitle;
            details.ReleaseDate = movie.GetReleaseDate(language);
            // Runtime is nullable: null or a non-positive value leaves Runtime null, and 120
            // becomes "120".
            details.Runtime = movie.Runtime > 0 ? movie.Runtime.Value.ToString(CultureInfo.InvariantCulture) : null;
            details.Rating10 = movie.VoteAverage;
            details.Plot = movie.Overview;
            // A blank language counts as English here, so no second request is made for it. The
            // en-US fallback is a full second movie request of which only Overview is kept; if
            // that request fails, the plot stays null.
            if (string.IsNullOrWhiteSpace(details.Plot) && !IsEnglish(language))
            {
                // TMDB leaves the overview empty when it has no translation: take the English one
                details.Plot = (await GetMovie(tmdbId, "en-US"))?.Overview;
            }
            details.PosterPath = TmdbSettings.ImageUri(TmdbSettings.OriginalSize, movie.PosterPath);

            // Crew members are kept only when their job is exactly "Director" (case-sensitive) and
            // their name is not blank. Repeated names are listed once.
            details.AddRangeActor(ToActors(movie.Credits));
            if (movie.Credits?.Crew != null)
            {
                details.Directors.AddRange(movie.Credits.Crew
                    .Where(k => k != null && k.Job == "Director" && !string.IsNullOrWhiteSpace(k.Name))
                    .Select(k => k.Name).Distinct());
            }
            return details;
        }

        /// <summary>
        /// Unlike GetMovieDetailsAsync, this returns an empty array rather than null when the id
        /// cannot be resolved or the movie request fails.
        /// </summary>
        public async Task<SearchResultEntity[]> SearchByIdAsync(string id, string language)
        {
            var tmdbId = await ToTmdbId(id, ApiItemType.Movie);
            if (tmdbId == null)
                return new SearchResultEntity[0];
            var movie = await GetMovie(tmdbId, language);
            if (movie == null)
                return new SearchResultEntity[0];
            return new[]
            {
                movie.toSearchResultEntity()
            };
        }

        /// <summary>
        /// The saga (TMDB collection) of a movie, found by its TMDB id or else its IMDb id; null when the movie is in none
        /// </summary>
        public async Task<BelongsToCollection> GetCollectionIdForMovie(IdsGenericItem ids, string twoLetterLanguage)
        {
            if (ids == null)
                return null;
            string tmdbId = null;
            // The TMDB id is tried first. The IMDb id is used only when the TMDB id is missing or
            // cannot be resolved.
            if (!string.IsNullOrWhiteSpace(ids.TmdbId))
                tmdbId = await ToTmdbId(ids.TmdbId, ApiItemType.Movie);
            if (tmdbId == null && !string.IsNullOrWhiteSpace(ids.ImdbId))
                tmdbId = await FindByImdbId(ids.ImdbId, ApiItemType.Movie);
            if (tmdbId == null)
                return null;

            // A movie outside any collection, or a collection reference with a blank id, gives
            // null.
            var collection = (await GetMovie(tmdbId, twoLetterLanguage))?.BelongsToCollection;
            return string.IsNullOrWhiteSpace(collection?.Id) ? null : collection;
        }

        /// <summary>
        /// Address of the poster of a saga; null when it has none
        /// </summary>
        public async Task<string> GetMovieGroupPoster(BelongsToCollection collection)
        {
            // The path carried by the collection reference is used when present. Otherwise the
            // full collection is fetched; a non-numeric collection id skips that request and
            // leaves the path null.
            if (collection == null)
                return null;
            var path = collection.PosterPath;
            if (string.IsNullOrWhiteSpace(path))
                path = (await GetCollection(collection.Id))?.PosterPath;
            return TmdbSettings.ImageUri(TmdbSettings.OriginalSize, path);
        }

        /// <summary>
        /// Address of the backdrop of a saga; null when it has none
        /// </summary>
        public async Task<string> GetMovieGroupBackDrop(BelongsToCollection collection)
        {
            // Same two-step lookup as the poster, reading BackdropPath at both steps.
            if (collection == null)
                return null;
            var path = collection.BackdropPath;
            if (string.IsNullOrWhiteSpace(path))
                path = (await GetCollection(collection.Id))?.BackdropPath;
            return TmdbSettings.ImageUri(TmdbSettings.OriginalSize, path);
        }

        /// <summary>
        /// Credits come in the same answer through append_to_response, so actors and directors need
        /// no separate request.
        /// </summary>
        private Task<TmdbMovie> GetMovie(string tmdbId, string language)
        {
            return _api.GetAsync<TmdbMovie>("movie/" + tmdbId,
                P("language", language),
                P("append_to_response", "credits,release_dates"));
        }

        /// <summary>
        /// A collection id that is not all digits returns null without a request. Spaces are
        /// trimmed before the path is built, so " 10 " asks for collection/10.
        /// </summary>
        private async Task<TmdbCollection> GetCollection(string collectionId)
        {
            if (!IsNumber(collectionId))
                return null;
            return await _api.GetAsync<TmdbCollection>("collection/" + collectionId.Trim());
        }

        #endregion

        #region TV shows

        /// <summary>
        /// Works like the movie search: a blank title gives an empty array and a failed request
        /// gives null. The year is sent as first_air_date_year and no adult flag is sent.
        /// getPicture only decides whether each result keeps its poster.
        /// </summary>
        public async Task<SearchResultEntity[]> SearchTvShowByTitleAsync(string title, string year, string language, bool getPicture)
        {
            if (string.IsNullOrWhiteSpace(title))
                return new SearchResultEntity[0];

            var page = await _api.GetAsync<TmdbSearchTvShowPage>("search/tv",
                P("query", title.Trim()),
                P("first_air_date_year", ValidYear(year)),
                P("language", language),
                P("page", "1"));
            if (page == null)
                return null;
            return (page.Results ?? new TmdbSearchTvShow[0]).Where(k => k != null).Select(k => ToEntity(k, getPicture)).ToArray();
        }

        /// <summary>
        /// Only TMDB or IMDb ids are accepted. The single show request also brings the credits and
        /// external ids used for the actors, the IMDb id and the episode guide.
        /// </summary>
        public async Task<ITVShow> GetTvShowDetailsAsync(string id, string language)
        {
            var tmdbId = await ToTmdbId(id, ApiItemType.TVShow);
            if (tmdbId == null)
                return null;
            var show = await GetTvShow(tmdbId, language);
            if (show == null)
                return null;

            var details = NfoFactory.CreateTVShow();
            details.Id = show.Id.ToString(CultureInfo.InvariantCulture);
            details.Language = language;
            details.ScraperName = ConstName;
            details.Title = !string.IsNullOrWhiteSpace(show.Name) ? show.Name : show.OriginalName;
            details.Premiered = show.FirstAirDate;
            // Written with the invariant culture, so 8.4 stays "8.4" whatever the thread culture.
            details.Rating = show.VoteAverage.ToString(CultureInfo.InvariantCulture);
            // Studio is the first network with a non-blank name, or null when there is none.
            details.Studio = show.Networks?.Where(k => k != null).Select(k => k.Name).FirstOrDefault(k => !string.IsNullOrWhiteSpace(k));
            details.ImdbId = string.IsNullOrWhiteSpace(show.ExternalIds?.ImdbId) ? null : show.ExternalIds.ImdbId;
            details.EpisodeGuide = EpisodeGuide(show);
            foreach (var actor in ToActors(show.Credits))
                details.AddActor(actor);
            return details;
        }

        /// <summary>
        /// toLowerInvariant is the language. The show details are reduced to a search entry
        /// carrying only id, name, first air date and poster, so ToEntity maps them like a search
        /// hit.
        /// </summary>
        public async Task<SearchResultEntity[]> SearchTvShowByIdAsync(string id, string toLowerInvariant, bool getPicture)
        {
            var tmdbId = await ToTmdbId(id, ApiItemType.TVShow);
            if (tmdbId == null)
                return new SearchResultEntity[0];
            var show = await GetTvShow(tmdbId, toLowerInvariant);
            if (show == null)
                return new SearchResultEntity[0];
            return new[]
            {
                ToEntity(new TmdbSearchTvShow { Id = show.Id, Name = show.Name, FirstAirDate = show.FirstAirDate, PosterPath = show.PosterPath }, getPicture)
            };
        }

        /// <summary>
        /// Returns one entry per requested number, in request order, with an error episode in place
        /// of any that fail, so results line up with the input. The id goes through ResolveTmdbId
        /// with a non-TMDB scraper name, which takes the lookup through ScraperIdsController.
        /// </summary>
        public async Task<ITvEpisode[]> GetTVShowEpisodeDetailsIn(string id, string language, params SeasonEpisodeNumber[] seasonEpisodeNumbers)
        {
            var result = new List<ITvEpisode>();
            if (seasonEpisodeNumbers == null || seasonEpisodeNumbers.Length == 0)
                return result.ToArray();

            // The scan passes the TV show's ZMediaDb id
            var tmdbId = await ResolveTmdbId(id, ApiItemType.TVShow, ScraperName.Renvetec);
            // Seasons are cached per call by number, so several episodes of one season cost a
            // single season request. A failed season request is cached as null and is not retried
            // for later episodes of that season.
            var seasons = new Dictionary<int, TmdbTvShowSeason>();
            // This blank episode serves only to build the error entries.
            var error = new TmdbTvShowEpisode();

            foreach (var seasonEpisodeNumber in seasonEpisodeNumbers)
            {
                int season, episode;
                // When the show cannot be resolved, each requested number still gets its own error
                // entry.
                if (tmdbId == null)
                {
                    result.Add(error.toErrorITvEpisode(NfoFactory, "TMDB: unknown TV show " + id));
                    continue;
                }
                if (!seasonEpisodeNumber.TryParse(out season, out episode))
                {
                    result.Add(error.toErrorITvEpisode(NfoFactory, "TMDB: no season and episode numbers in " + seasonEpisodeNumber));
                    continue;
                }

                TmdbTvShowSeason tmdbSeason;
                if (!seasons.TryGetValue(season, out tmdbSeason))
                {
                    tmdbSeason = await GetSeason(tmdbId, season, language);
                    seasons[season] = tmdbSeason;
                }

                // The episode is matched by episode number, and also by season unless the entry
                // carries no season number. When the season answer has no match, the single
                // episode is requested directly.
                var tmdbEpisode = tmdbSeason?.Episodes?.FirstOrDefault(k => k != null && k.EpisodeNumber == episode && (k.SeasonNumber == null || k.SeasonNumber == season));
                if (tmdbEpisode == null)
                {
                    tmdbEpisode = await _api.GetAsync<TmdbTvShowEpisode>(
                        string.Format(CultureInfo.InvariantCulture, "tv/{0}/season/{1}/episode/{2}", tmdbId, season, episode),
                        P("language", language));
                }

                // An episode that is missing, or that IsEmpty rejects, becomes an error entry such
                // as "TMDB: no episode S2E5 in TV show 1399".
                if (tmdbEpisode == null || tmdbEpisode.IsEmpty())
                {
                    result.Add(error.toErrorITvEpisode(NfoFactory, string.Format(CultureInfo.InvariantCulture, "TMDB: no episode S{0}E{1} in TV show {2}", season, episode, tmdbId)));
                    continue;
                }
                // Missing numbers are filled from the request so that toITvEpisode gets both of
                // them. The caller's id, not the TMDB id, is passed to the mapping.
                if (tmdbEpisode.SeasonNumber == null)
                    tmdbEpisode.SeasonNumber = season;
                if (tmdbEpisode.EpisodeNumber == null)
                    tmdbEpisode.EpisodeNumber = episode;
                result.Add(tmdbEpisode.toITvEpisode(NfoFactory, id));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Every episode of every season (specials are season 0) of a TV show
        /// </summary>
        public async Task<List<Episode>> GetTVShowEpisodes(string scraperId, string language)
        {
            var result = new List<Episode>();
            // Every exit returns the list, so an unresolved id, a failed show request or a show
            // without seasons gives an empty list rather than null.
            var tmdbId = await ToTmdbId(scraperId, ApiItemType.TVShow);
            if (tmdbId == null)
                return result;
            var show = await GetTvShow(tmdbId, language);
            if (show?.Seasons == null)
                return result;

            // Season numbers that do not parse drop out and duplicates are merged. Seasons are
            // fetched in ascending order, so the numbers "1", "0", "1" fetch season 0 and then
            // season 1.
            var seasonNumbers = show.Seasons
                .Select(k => { int n; return k != null && int.TryParse(k.SeasonNumber, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? (int?)n : null; })
                .Where(k => k.HasValue).Select(k => k.Value).Distinct().OrderBy(k => k);
            foreach (var seasonNumber in seasonNumbers)
            {
                // Seasons are requested one after another. A failed season is skipped silently, so
                // its episodes are simply absent.
                var season = await GetSeason(tmdbId, seasonNumber, language);
                if (season?.Episodes == null)
                    continue;
                // Episodes are sorted by their nullable EpisodeNumber, so entries without a number
                // come first.
                foreach (var episode in season.Episodes.Where(k => k != null).OrderBy(k => k.EpisodeNumber))
                {
                    if (episode.SeasonNumber == null)
                        episode.SeasonNumber = seasonNumber;
                    result.Add(episode.toEpisode());
                }
            }
            return result;
        }

        /// <summary>
        /// One request brings the details, credits and external ids together.
        /// </summary>
        private Task<TmdbTvShow> GetTvShow(string tmdbId, string language)
        {
            return _api.GetAsync<TmdbTvShow>("tv/" + tmdbId,
                P("language", language),
                P("append_to_response", "credits,external_ids"));
        }

        private Task<TmdbTvShowSeason> GetSeason(string tmdbId, int season, string language)
        {
            return _api.GetAsync<TmdbTvShowSeason>(string.Format(CultureInfo.InvariantCulture, "tv/{0}/season/{1}", tmdbId, season),
                P("language", language));
        }

        /// <summary>
        /// The entity is the plain search mapping, with the poster removed when pictures are not
        /// wanted.
        /// </summary>
        private static SearchResultEntity ToEntity(TmdbSearchTvShow show, bool getPicture)
        {
            var entity = show.toSearchResultEntity();
            if (!getPicture)
                entity.Poster = null;
            return entity;
        }

        /// <summary>
        /// The ids of the show as the episode guide of the NFO files holds them: {"tmdb":"1399","imdb":"tt0944947","tvdb":"121361"}
        /// </summary>
        private static string EpisodeGuide(TmdbTvShow show)
        {
            // The tmdb key is always present. The imdb and tvdb keys are added only when known, so
            // a show with no external ids gives {"tmdb":"1399"}.
            var ids = new Dictionary<string, string> { { "tmdb", show.Id.ToString(CultureInfo.InvariantCulture) } };
            if (!string.IsNullOrWhiteSpace(show.ExternalIds?.ImdbId))
                ids["imdb"] = show.ExternalIds.ImdbId;
            if (show.ExternalIds?.TvdbId != null)
                ids["tvdb"] = show.ExternalIds.TvdbId.Value.ToString(CultureInfo.InvariantCulture);
            return Newtonsoft.Json.JsonConvert.SerializeObject(ids);
        }

        #endregion

        #region Categories

        /// <summary>
        /// The TMDB genres of a movie or a TV show, as category references ("TMDB_28"); null when the item is unknown
        /// </summary>
        public async Task<string[]> GetCategories(string id, string language, ApiItemType itemType, ScraperName scraperName)
        {
            // Seasons and episodes take the genres of their show. Any other item type returns an
            // empty array, while an unresolved id or a failed request returns null.
            TmdbGenre[] genres;
            switch (itemType)
            {
                case ApiItemType.Movie:
                {
                    var tmdbId = await ResolveTmdbId(id, ApiItemType.Movie, scraperName);
                    if (tmdbId == null)
                        return null;
                    var movie = await GetMovie(tmdbId, language);
                    if (movie == null)
                        return null;
                    genres = movie.Genres;
                    break;
                }
                case ApiItemType.TVShow:
                case ApiItemType.TVShowSeason:
                case ApiItemType.TVShowEpisode:
                {
                    var tmdbId = await ResolveTmdbId(id, ApiItemType.TVShow, scraperName);
                    if (tmdbId == null)
                        return null;
                    var show = await GetTvShow(tmdbId, language);
                    if (show == null)
                        return null;
                    genres = show.Genres;
                    break;
                }
                default:
                    return new string[0];
            }
            // Null genres are skipped and equal references are merged. A missing genre list gives
            // an empty array.
            return (genres ?? new TmdbGenre[0]).Where(k => k != null).Select(k => k.ToCategoryRef()).Distinct().ToArray();
        }

        #endregion

        #region Pictures

        /// <summary>
        /// All pictures share one priority. A null group, a blank scraper id, an unresolved id or
        /// an unsupported type gives an empty array.
        /// </summary>
        public async Task<IPictureResult[]> GetImagesResults(Group groupe, CultureInfo language)
        {
            var result = new List<IPictureResult>();
            if (groupe == null || string.IsNullOrWhiteSpace(groupe.ScraperId))
                return result.ToArray();

            switch (groupe.Type)
            {
                case ApiItemType.CustomGroup:
                {
                    // The scraper id of a saga is the id of its TMDB collection
                    if (!IsNumber(groupe.ScraperId))
                        break;
                    AddImages(result, await _api.GetAsync<TmdbImages>("collection/" + groupe.ScraperId.Trim() + "/images"), 0);
                    break;
                }
                case ApiItemType.Movie:
                {
                    // The group's scraper name decides how its id is resolved: TMDB and IMDb ids
                    // are resolved directly, unknown or unparsable names give nothing, and any
                    // other name goes through the stored ids.
                    var tmdbId = await ResolveTmdbId(groupe.ScraperId, ApiItemType.Movie, ParseScraperName(groupe.ScraperName));
                    if (tmdbId == null)
                        break;
                    AddImages(result, await _api.GetAsync<TmdbImages>("movie/" + tmdbId + "/images"), 0);
                    break;
                }
                case ApiItemType.TVShow:
                case ApiItemType.TVShowSeason:
                case ApiItemType.TVShowEpisode:
                {
                    var tmdbId = await ResolveTmdbId(groupe.ScraperId, ApiItemType.TVShow, ParseScraperName(groupe.ScraperName));
                    if (tmdbId == null)
                        break;
                    // An episode with both numbers gets its stills first, tagged with its season
                    // and episode. They are offered as posters with the still preview size.
                    if (groupe.Type == ApiItemType.TVShowEpisode && groupe.Season != null && groupe.Episode != null)
                    {
                        // The picture of an episode is one of its stills
                        var stills = await _api.GetAsync<TmdbTvShowEpisodeContainer>(
                            string.Format(CultureInfo.InvariantCulture, "tv/{0}/season/{1}/episode/{2}/images", tmdbId, groupe.Season.Value, groupe.Episode.Value));
                        if (stills?.Stills != null)
                            result.AddRange(stills.Stills.Select(k => TmdbPictureResult.From(k, PictureType.Poster, TmdbSettings.StillSize, PicturesPriority, groupe.Season.Value, groupe.Episode.Value)).Where(k => k != null));
                    }
                    // Seasons and episodes that have a season number also get the season's posters
                    // and backdrops, tagged with that season. Every TV item then gets the show's
                    // pictures with season 0, so episode S2E3 yields stills, then season 2
                    // pictures, then show pictures.
                    if (groupe.Type != ApiItemType.TVShow && groupe.Season != null)
                    {
                        var seasonImages = await _api.GetAsync<TmdbImages>(
                            string.Format(CultureInfo.InvariantCulture, "tv/{0}/season/{1}/images", tmdbId, groupe.Season.Value));
                        AddImages(result, seasonImages, groupe.Season.Value);
                    }
                    AddImages(result, await _api.GetAsync<TmdbImages>("tv/" + tmdbId + "/images"), 0);
                    break;
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// A null answer adds nothing. Posters and backdrops each use their own preview size, and
        /// entries without a file path are dropped.
        /// </summary>
        private static void AddImages(List<IPictureResult> result, TmdbImages images, int season)
        {
            if (images == null)
                return;
            if (images.Posters != null)
                result.AddRange(images.Posters.Select(k => TmdbPictureResult.From(k, PictureType.Poster, TmdbSettings.PosterPreviewSize, PicturesPriority, season)).Where(k => k != null));
            if (images.Backdrops != null)
                result.AddRange(images.Backdrops.Select(k => TmdbPictureResult.From(k, PictureType.Backdrop, TmdbSettings.BackdropPreviewSize, PicturesPriority, season)).Where(k => k != null));
        }

        #endregion

        #region Ids

        /// <summary>
        /// The TMDB id of an item known by its id in a scraper: TMDB ids as they are, IMDb ids through find/{id},
        /// the others (Renvetec ids) through the ids that the cloud keeps
        /// </summary>
        private async Task<string> ResolveTmdbId(string id, ApiItemType itemType, ScraperName scraperName)
        {
            if (string.IsNullOrWhiteSpace(id))
                return null;
            // Ids from the TMDB and IMDb scrapers both go through ToTmdbId, which accepts either
            // form. An unknown scraper gives null without a lookup.
            switch (scraperName)
            {
                case ScraperName.Tmdb:
                case ScraperName.Imdb:
                    return await ToTmdbId(id, itemType);
                case ScraperName.Unknown:
                    return null;
                default:
                    IdsGenericItem ids;
                    // Any failure of the stored-ids lookup counts as an unknown item and is not
                    // passed on to the caller.
                    try
                    {
                        ids = ScraperIdsController.Instance.GetScraperIds(id.Trim(), itemType, scraperName);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                    if (ids == null)
                        return null;
                    string tmdbId = null;
                    // The stored TMDB id wins. The stored IMDb id is used only when the TMDB id is
                    // missing or cannot be resolved.
                    if (!string.IsNullOrWhiteSpace(ids.TmdbId))
                        tmdbId = await ToTmdbId(ids.TmdbId, itemType);
                    if (tmdbId == null && !string.IsNullOrWhiteSpace(ids.ImdbId))
                        tmdbId = await FindByImdbId(ids.ImdbId, itemType);
                    return tmdbId;
            }
        }

        /// <summary>
        /// A TMDB id ("550") as it is, an IMDb id ("tt0137523") through find/{id}; null otherwise
        /// </summary>
        private async Task<string> ToTmdbId(string id, ApiItemType itemType)
        {
            if (string.IsNullOrWhiteSpace(id))
                return null;
            // The id is trimmed first, so " 550 " passes as "550". IMDb ids match
            // case-insensitively, so "TT0137523" is accepted and then lowered by FindByImdbId.
            id = id.Trim();
            if (IsNumber(id))
                return id;
            if (Regex.IsMatch(id, "^tt[0-9]+$", RegexOptions.IgnoreCase))
                return await FindByImdbId(id, itemType);
            return null;
        }

        private async Task<string> FindByImdbId(string imdbId, ApiItemType itemType)
        {
            // The id is trimmed and lowered, and external_source tells find that it is an IMDb id.
            var found = await _api.GetAsync<TmdbFindResult>("find/" + imdbId.Trim().ToLowerInvariant(), P("external_source", "imdb_id"));
            if (found == null)
                return null;
            // Movies read movie_results and every other type reads tv_results. The first non-null
            // entry wins, and an empty or missing list gives null.
            int? id = itemType == ApiItemType.Movie
                ? found.MovieResults?.Where(k => k != null).Select(k => (int?)k.Id).FirstOrDefault()
                : found.TvResults?.Where(k => k != null).Select(k => (int?)k.Id).FirstOrDefault();
            return id?.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The scraper name of a group ("Tmdb", "TMDB", "themoviedb", "Renvetec"...)
        /// </summary>
        private static ScraperName ParseScraperName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return ScraperName.Unknown;
            name = name.Trim();
            if (name.Equals("themoviedb", StringComparison.OrdinalIgnoreCase))
                return ScraperName.Tmdb;
            ScraperName result;
            // Numeric strings are refused because Enum.TryParse accepts them and maps any number,
            // such as "3", to an enum value, even an undefined one. Names match
            // case-insensitively, so "tmdb" gives Tmdb.
            if (!int.TryParse(name, out _) && Enum.TryParse(name, true, out result))
                return result;
            return ScraperName.Unknown;
        }

        #endregion

        /// <summary>
        /// Cast members without a name are skipped and the rest are sorted by billing order. ToList
        /// builds every actor at once, before the caller adds them.
        /// </summary>
        private IEnumerable<IActor> ToActors(TmdbCredits credits)
        {
            if (credits?.Cast == null)
                return new IActor[0];
            return credits.Cast
                .Where(k => k != null && !string.IsNullOrWhiteSpace(k.Name))
                .OrderBy(k => k.Order)
                .Select(k =>
                {
                    var actor = NfoFactory.CreateActor(k.Name);
                    actor.Role = k.Character;
                    actor.Thumb = TmdbSettings.ImageUri(TmdbSettings.ProfileSize, k.ProfilePath);
                    return actor;
                })
                .ToList();
        }

        /// <summary>
        /// Only exactly four digits after trimming pass, so " 1999 " becomes "1999", while "99" or
        /// "1999a" become null.
        /// </summary>
        private static string ValidYear(string year)
        {
            return !string.IsNullOrWhiteSpace(year) && Regex.IsMatch(year.Trim(), "^[0-9]{4}$") ? year.Trim() : null;
        }

        /// <summary>
        /// True only for digits after trimming, so " 10 " passes while "10a" and "-1" do not.
        /// </summary>
        private static bool IsNumber(string id)
        {
            return !string.IsNullOrWhiteSpace(id) && Regex.IsMatch(id.Trim(), "^[0-9]+$");
        }

        private static bool IsEnglish(string language)
        {
            // A blank language counts as English, and so does any code that starts with "en", such
            // as "en-GB".
            return string.IsNullOrWhiteSpace(language) || language.StartsWith("en", StringComparison.OrdinalIgnoreCase);
        }
    }
}
