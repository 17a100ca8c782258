/*
 * Runs a scraper search for a movie, TV show, episode or custom item identified by an id and
 * title, and returns the matching SearchResultEntity array. Execute first opens a repository to
 * read the culture, build the MutualisationManager and the scrap settings, and reject unsupported
 * item types. It then opens a second repository, reads the adult-content setting and hands a fresh
 * MediaScrappedHistory to a movie or TV-show action object together with this task. Callers can
 * see three outcomes: results, an empty array, or null after a logged exception.
 */
using Microsoft.Practices.ServiceLocation;
using ServiceStack.Logging;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Mutualisation;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.Common;
using Renvetec.Common.Database;
using Renvetec.Common.Scrap;
using Renvetec.Common.Scrap.Scraper;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models.Common;
using ItemType = Renvetec.Api.Common.ItemType;


namespace Renvetec.BusinessLayer.Tasks
{
    public class ScrapSearchTask : IScas
    {
        /// <summary>
        /// Culture, MutualisationManager and IncludeAdult are assigned inside Execute before any
        /// action object is created with this task, so they are unset until Execute has run.
        /// </summary>
        public MutualisationManager MutualisationManager { get; private set; }

        public bool IncludeAdult { get; private set; }

        public CultureInfo Culture { get; private set; }

        private readonly UserPaths _userPaths;
        private readonly ItemType _itemType;
        private readonly string _id;
        private readonly string _title;
        private bool _isRescrap;
        /// <summary>
        /// Built from the first repository in Execute, then read after that repository is disposed
        /// to pick the scraper.
        /// </summary>
        private SettingScrap _settingScrap;

        public ScrapSearchTask(UserPaths userPaths, ItemType itemType, string id, string title, bool isRescrap = false)
        {
            this._userPaths = userPaths;
            this._itemType = itemType;
            this._id = id;
            this._title = title;
            this._isRescrap = isRescrap;
        }

        public async Task<SearchResultEntity[]> Execute()
        {
            using (var repository = new Repository(_userPaths))
            {
                Culture = repository.SettingsRepository.GetCulture();
                MutualisationManager = new MutualisationManager(Culture);
                _settingScrap = SettingScrapFactory.Create(repository);
                // Photos, media files, plain files and any unknown type return an empty array
                // here, before any search state is created.
                switch (_itemType)
                {
                    // Pas de gestion pour les photos et les fichiers qui ont un code unique.
                    case ItemType.Movie:
                    case ItemType.TVShow:
                    case ItemType.TVShowEpisode:
                    case ItemType.Custom:
                        break;
                    case ItemType.MediaFile:
                    case ItemType.Photo:
                    case ItemType.File:
                    default:
                        return new SearchResultEntity[] { };
                }
            }

            MediaScrappedHistory mediaScrappedHistory = new MediaScrappedHistory();
            // Only the id, title and item type are known for a search; the other four constructor
            // arguments are null.
            mediaScrappedHistory.MediaToScrap = new MediaToScrap(_id, _title, null, null, null, null, _itemType);
            mediaScrappedHistory.MediaToScrap.Init();

            using (var repository = new Repository(_userPaths))
            {
                // Read from a new repository because the first one was disposed at the end of its
                // using block.
                IncludeAdult = repository.SettingsRepository.GetDictValue<bool>(DatabaseParameters.IncludeAdult);

                SearchResultEntity[] dataFound = null;
                try
                {
                    switch (_itemType)
                    {
                        case ItemType.Movie:
                        case ItemType.Custom:
                            IMovieScraper scraperId1 = _settingScrap.MovieScraper;
                            dataFound = await ReAnalyseMovie(mediaScrappedHistory, scraperId1);
                            break;
                        case ItemType.TVShow:
                        case ItemType.TVShowEpisode:
                            ITvShowScraper scraperId2 = _settingScrap.TvShowScraper;
                            dataFound = await ReAnalyseTvShow(mediaScrappedHistory, scraperId2);
                            break;
                        case ItemType.Photo:
                        case ItemType.MediaFile:
                        case ItemType.File:
                        default:
                            break;
                    }

                    // On retourne le résultat si on a trouvé quelque chose, sinon le tableau est vide
                    if (dataFound != null)
                    {
                        return dataFound;
                    }
                    else
                    {
                        return new SearchResultEntity[] { };
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged through the ILog resolved from the service locator
                    // and not rethrown; execution falls through to return null.
                    ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
                }
            }
            return null;
        }

        private async Task<SearchResultEntity[]> ReAnalyseMovie(MediaScrappedHistory mediaScrappedHistory, IMovieScraper scraper)
        {
            ActionScrapMovie actionMovieScrap = new ActionScrapMovie(mediaScrappedHistory, scraper, this);
            return await actionMovieScrap.GetEntitiesAsync(_isRescrap);
        }

        private async Task<SearchResultEntity[]> ReAnalyseTvShow(MediaScrappedHistory mediaScrappedHistory, ITvShowScraper scraper)
        {
            ActionScrapTVShow actionTvScrap = new ActionScrapTVShow(mediaScrappedHistory, scraper, this);
            // Unlike the movie search, the TV-show search passes true in addition to _isRescrap.
            return await actionTvScrap.GetEntitiesAsync(true, _isRescrap);
        }
    }
}
