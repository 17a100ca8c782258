/*
 * Collects candidate poster and backdrop pictures for one library item from the configured picture
 * scrapers. It also provides static helpers that hash picture data, set an item's picture hash and
 * upload a chosen picture to Dropbox. The constructor opens a repository, reads the culture and
 * calls Execute, which describes the item as a Group and picks the scraper list. The Group holds
 * the type, scraper id and name, season, episode and video path, and both results are kept in
 * fields for the two result methods. GetFolderPictureResult and GetBackdropPictureResult then
 * query each chosen scraper and map matching URLs to PictureResult objects. The static methods
 * open their own repository or take user paths, and share no state with an instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using ServiceStack.Logging;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using Renvetec.Framework;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.Pictures;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.BusinessLayer.Scrap.Pictures;
using Renvetec.Common.Core;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using Renvetec.Models.Common;
using LinkType = Renvetec.Models.Common.LinkType;
using Renvetec.Plugin.TMDB;
using Renvetec.ScraperIdsManagement;
using ItemType = Renvetec.Models.Common.ItemType;
using ScraperName = Renvetec.Models.Common.ScraperName;
using PictureType = Renvetec.Api.Common.PictureType;
using ApiItemType = Renvetec.Api.Common.ItemType;
using ApiScraperName = Renvetec.Api.Common.ScraperName;
using CorePictureType = Renvetec.Common.Core.PictureType;
using Group = Renvetec.Common.Core.Group;

namespace Renvetec.BusinessLayer.Tasks
{
    public class ChangePictureTask
    {
        private readonly CultureInfo _culture;
        /// <summary>
        /// Scrapers chosen by Execute for the item's type. The array is empty for people and for
        /// custom groups with no stored scraper id, so both result methods then return empty lists.
        /// </summary>
        private Common.Scrap.Scraper.Pictures.IScraperPictures<Group>[] _scrapers;
        /// <summary>
        /// Lookup description built by Execute and passed unchanged to every scraper download.
        /// </summary>
        private Group _group;

        /// <summary>
        /// All item lookups happen here inside one repository. The culture is read first and kept
        /// for the later downloads, and SaveChanges runs after Execute while the repository is
        /// still open.
        /// </summary>
        public ChangePictureTask(UserPaths userPaths, Guid itemGuid)
        {
            using (var repository = new Repository(userPaths))
            {
                _culture = repository.SettingsRepository.GetCulture();
                Execute(repository, itemGuid);
                repository.SaveChanges();
            }
        }

        /// <summary>
        /// Fills _scrapers and _group from the item's type. For seasons and episodes the scraper id
        /// is read from the parent show, which is reached by following child links upward.
        /// </summary>
        private void Execute(Repository repository, Guid itemGuid)
        {
            var item = repository.ItemRepository.GetItem(itemGuid);

            var group = new Group
            {
                ItemId = itemGuid,
                Type = item.Type.To<ApiItemType>()
            };

            var settingScrap = SettingScrapFactory.Create(repository);
            Renvetec.Models.Scraper scraper = null;

            switch (item.Type)
            {
                case ItemType.Person:
                    _scrapers = new Common.Scrap.Scraper.Pictures.IScraperPictures<Group>[0];
                    break;
                case ItemType.CustomGroup:
                    _scrapers = new[] { new TmdbScraper() };
                    // Custom groups use only the TMDB scraper, and only when a scraper id is
                    // stored for the group. The id and name are copied into the group here rather
                    // than through the shared step after the switch.
                    var scraperName = ScraperIdsController.Instance.GetScraperByItemId(repository, itemGuid);
                    if (scraperName == null)
                        _scrapers = new Common.Scrap.Scraper.Pictures.IScraperPictures<Group>[0];
                    else
                    {
                        group.ScraperId = scraperName.ScraperId;
                        group.ScraperName = scraperName.ScraperName;

                    }
                    break;
                case ItemType.Movie:
                    _scrapers = settingScrap.MoviePictureScraper;
                    scraper = ScraperIdsController.Instance.GetScraperByItemId(repository, itemGuid);
                    var video = repository.VideoRepository.GetVideo(itemGuid);
                    group.Path = video.Path;
                    break;
                case ItemType.TVShow:
                    _scrapers = settingScrap.TvShowPictureScraper;
                    scraper = ScraperIdsController.Instance.GetScraperByItemId(repository, itemGuid);
                    break;
                case ItemType.TVShowSeason:
                    _scrapers = settingScrap.TvShowPictureScraper;
                    var link1 = repository.LinkRepository.GetLinkByChild(itemGuid, LinkType.TVShowToSeason);
                    scraper = ScraperIdsController.Instance.GetScraperByItemId(repository, link1.ParentId);
                    group.Season = link1.Position;
                    break;
                case ItemType.TVShowEpisode:
                    _scrapers = settingScrap.TvShowPictureScraper;
                    // Follows the season-to-episode link to get the episode number, then the
                    // show-to-season link to get the season number and the show whose scraper id
                    // is used. The video path is the episode's own.
                    var link3 = repository.LinkRepository.GetLinkByChild(itemGuid, LinkType.SeasonToEpisode);
                    group.Episode = link3.Position;
                    var link2 = repository.LinkRepository.GetLinkByChild(link3.ParentId, LinkType.TVShowToSeason);
                    group.Season = link2.Position;
                    scraper = ScraperIdsController.Instance.GetScraperByItemId(repository, link2.ParentId);
                    var video1 = repository.VideoRepository.GetVideo(itemGuid);
                    group.Path = video1.Path;
                    break;
            }

            // Only the movie, show, season and episode branches set scraper. A null lookup leaves
            // the group's scraper fields unset.
            if (scraper != null)
            {
                group.ScraperId = scraper.ScraperId;
                group.ScraperName = scraper.ScraperName;
            }

            _group = group;
        }

        /// <summary>
        /// Returns poster candidates in the order of _scrapers, each tagged with its scraper's
        /// priority. Each call runs GetPicturesUri.Download again for every scraper.
        /// </summary>
        public async Task<List<PictureResult>> GetFolderPictureResult()
        {
            var result = new List<PictureResult>();

            foreach (var scraper in _scrapers)
            {
                var pictureUrls = await GetPicturesUri.Download(_group, scraper, _culture);

                foreach (var urlCollected in pictureUrls.UriCollected)
                {
                    // For a season item, only posters of its own season are kept, so season 2
                    // keeps Season == 2. Other items keep posters with Season == 0. An episode
                    // keeps posters of any season, and the next check narrows them to those that
                    // have an episode number.
                    if (urlCollected.PictureType == CorePictureType.Poster && ((_group.Type == ApiItemType.TVShowSeason && urlCollected.Season == _group.Season) || (_group.Type != ApiItemType.TVShowSeason && urlCollected.Season == 0) || _group.Type == ApiItemType.TVShowEpisode))
                    {
                        if (_group.Type == ApiItemType.TVShowEpisode && urlCollected.Episode == null)
                            continue;
                        ApiScraperName scrapName;
                        // The core scraper name is mapped to the API enum by its text. A scraper
                        // with no API value of the same name adds nothing.
                        if (Enum.TryParse(scraper.Name.ToString(), out scrapName))
                        {
                            var pictureResult = new PictureResult
                            {
                                PictureType = (PictureType)urlCollected.PictureType,
                                Season = urlCollected.Season,
                                Uri = urlCollected.Uri,
                                PreviewUri = urlCollected.PreviewUri,
                                PictureSource = scrapName,
                                ScraperPriority = scraper.ScraperPicturesPriority,
                                Rating = urlCollected.Rating,
                                CulturesName = urlCollected.CulturesName
                            };
                            result.Add(pictureResult);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Works like GetFolderPictureResult but keeps every backdrop, whatever its season or
        /// episode. It calls GetPicturesUri.Download again, so no downloads are shared with the
        /// poster call.
        /// </summary>
        public async Task<List<PictureResult>> GetBackdropPictureResult()
        {
            var result = new List<PictureResult>();

            foreach (var scraper in _scrapers)
            {
                var pictureUrls = await GetPicturesUri.Download(_group, scraper, _culture);

                foreach (var urlCollected in pictureUrls.UriCollected)
                {
                    if (urlCollected.PictureType == CorePictureType.Backdrop)
                    {
                        ApiScraperName scrapName;
                        if (Enum.TryParse(scraper.Name.ToString(), out scrapName))
                        {
                            var pictureResult = new PictureResult
                            {
                                PictureType = (PictureType)urlCollected.PictureType,
                                Season = urlCollected.Season,
                                Uri = urlCollected.Uri,
                                PreviewUri = urlCollected.PreviewUri,
                                PictureSource = scrapName,
                                ScraperPriority = scraper.ScraperPicturesPriority,
                                Rating = urlCollected.Rating,
                                CulturesName = urlCollected.CulturesName
                            };
                            result.Add(pictureResult);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Hashes a picture given either as a local path or as a URL. An existing file is hashed
        /// from disk unless forceDownload is set; any other string, or a forced call, goes through
        /// GetHashFromUrl.
        /// </summary>
        public static async Task<string> GetHash(Renvetec.DataAccessLayer.Repositories.IUserPaths userPaths, string url, bool forceDownload = false)
        {
            var down = new ActionDownloadPicture(userPaths);

            if (File.Exists(url) && !forceDownload)
            {
                return await down.GetHashFromPath(url);
            }

            return await down.GetHashFromUrl(url);
        }

        /// <summary>
        /// The SHA-1 of the bytes is both the returned hash and the name the bytes are written
        /// under by the picture manager. That manager is initialised with the user paths before the
        /// write.
        /// </summary>
        public static string GetHash(UserPaths userPaths, byte[] bytes)
        {
            var pictureManager = ServiceLocator.Current.GetInstance<IPictureManager>();
            pictureManager.Init(userPaths);

            var hash = Sha1Helper.ComputeSHA1(bytes);
            pictureManager.WriteAllBytes(hash, bytes);
            return hash;
        }

        /// <summary>
        /// Only poster and background types set a hash; any other picture type leaves the item
        /// unchanged. Nothing is saved here, so the caller must call SaveChanges on the repository.
        /// </summary>
        public static void ChangePictureHash(Repository repository, Guid itemId, string hash, PictureType pictureType)
        {
            switch (pictureType)
            {
                case PictureType.ItemPoster:
                    repository.ItemRepository.GetItem(itemId).PosterHash = hash;
                    break;
                case PictureType.ItemBackground:
                    repository.ItemRepository.GetItem(itemId).BackgroundHash = hash;
                    break;
            }
        }

        /// <summary>
        /// Uploads a picture under a name built from the item's scraper id, the country setting,
        /// its title and the hash. Episodes and seasons are switched to their parent show, so the
        /// title and scraper id are the show's plus a suffix: season 2 episode 5 gives "-S2E5" and
        /// season 3 gives "-S3". Nothing is uploaded when the resulting item has no scraper id or
        /// no file name can be built.
        /// </summary>
        public static async Task UploadToDropBox(UserPaths userPaths, Guid itemId, string hash, PictureType type, byte[] picture)
        {
            using (var repository = new Repository(userPaths))
            {
                var item = repository.ItemRepository.GetItem(itemId);

                // Stays empty for items other than episodes and seasons, so their titles get no
                // suffix.
                var season = "";
                string videoType;
                // Selects the Dropbox folder name, and any type not listed goes to "Autres".
                switch (item.Type)
                {
                    case ItemType.Movie:
                        videoType = "Films";
                        break;
                    case ItemType.TVShow:
                        videoType = "Series";
                        break;
                    case ItemType.TVShowEpisode:
                        season = String.Format("-S{0}E{1}", repository.ItemRepository.GetSeasonPositionTvShowfromEpisode(item.Id),
                            repository.ItemRepository.GetEpisodePositionfromEpisode(item.Id));
                        item = repository.ItemRepository.GetItem(repository.ItemRepository.GetTvShowIdFromEpisodeId(item.Id));
                        videoType = "Episodes";
                        break;
                    case ItemType.TVShowSeason:
                        season = String.Format("-S{0}", repository.ItemRepository.GetSeasonPositionTvShow(item.Id));
                        item = repository.ItemRepository.GetItem(repository.ItemRepository.GetTvShowIdFromSeasonId(item.Id));
                        videoType = "Saisons";
                        break;
                    case ItemType.CustomGroup:
                        videoType = "Sagas";
                        break;
                    default:
                        videoType = "Autres";
                        break;
                }
                // The suffix is appended after the title is cleaned, so the title cleanup does not
                // alter it.
                var movieTitle = GetFormatedVideoTitle(item) + season;

                var scraper = ScraperIdsController.Instance.GetScraperByItemId(repository, item.Id);
                if (scraper == null)
                    return;

                var fileName = await FormatFileName(hash, repository, item, movieTitle, scraper);
                if (string.IsNullOrWhiteSpace(fileName)) return;

                await UploadPicture(type, picture, videoType, fileName);
            }
        }

        /// <summary>
        /// Makes a title usable in a file name. Every invalid file-name character and every space
        /// becomes '-', then runs of dashes collapse to one. On Windows, where ':' is invalid, "Le
        /// Film: Two" becomes "Le-Film---Two" and then "Le-Film-Two".
        /// </summary>
        private static string GetFormatedVideoTitle(Item item)
        {
            var movieTitle = item.Title;
            // Escaping stops characters such as '\' from acting as regex syntax inside the
            // character class.
            var reg = new Regex(String.Format(@"[{0} ]", Regex.Escape(new string(Path.GetInvalidFileNameChars()))));
            movieTitle = reg.Replace(movieTitle, "-");
            movieTitle = Regex.Replace(movieTitle, "[-]{2,}", "-");

            return movieTitle;
        }

        /// <summary>
        /// Builds "&lt;scraper&gt;_&lt;id&gt;-&lt;country&gt;-[&lt;title&gt;]-&lt;hash&gt;.jpg", or
        /// returns null when the stored scraper name is unknown. For example, id "tt123", country
        /// "fr-FR", title "Le-Film" and hash "abc" give "Imdb_tt123-fr_FR-[Le-Film]-abc.jpg".
        /// </summary>
        private static async Task<string> FormatFileName(string hash, Repository repository, Item item, string movieTitle, Scraper scraper)
        {
            var idvalue = scraper.ScraperId;
            var scraperName = ScraperNameConverter.Instance.StringScraperNameToEnum(scraper.ScraperName);
            if (scraperName == ScraperName.Unknown)
                return null;

            if (scraperName == ScraperName.Tmdb && item.Type == ItemType.Movie) // conversion id tmdb -> tt
            {
                // The client is asked to convert the TMDB id to an IMDb id. On a null response or
                // a non-success code, the TMDB id is kept.
                var client = new RenvetecClient();
                var response = await client.GetScraperId(idvalue, ScraperIdType.TMDB, ScraperIdType.IMDB);
                if (response != null && response.ErrorCode == ErrorCode.Success)
                    idvalue = response.ScraperIdValueResult;
            }
            // Any id starting with "tt", whether converted or stored, is labelled Imdb whatever
            // scraper it came from.
            if (idvalue != null && idvalue.StartsWith("tt"))
                scraperName = ScraperName.Imdb;

            var cult = repository.SettingsRepository.GetDictValue(DatabaseParameters.Country);
            // Dashes become underscores so the country value does not add extra '-' separators to
            // the file name.
            cult = cult.Replace('-', '_');

            return string.Format("{0}_{1}-{2}-[{3}]-{4}.jpg", scraperName, idvalue, cult, movieTitle, hash);
        }

        /// <summary>
        /// Writes posters to /PersonalPictures/&lt;videoType&gt;/Poster/ and every other type to
        /// /Background/. Overwrite mode replaces any file with the same name.
        /// </summary>
        private static async Task UploadPicture(PictureType type, byte[] picture, string videoType, string fileName)
        {
            using (var dbx = new Dropbox.Api.DropboxClient("YOUR_DROPBOX_ACCESS_TOKEN"))
            {
                string dbPath;
                if (type == PictureType.ItemPoster)
                    dbPath = string.Format("/PersonalPictures/{0}/Poster/{1}", videoType, fileName);
                else
                    dbPath = string.Format("/PersonalPictures/{0}/Background/{1}", videoType, fileName);
                // The upload takes its body as a stream, so the byte array is wrapped in one,
                // which is disposed once the upload completes.
                using (var mem = new MemoryStream(picture))
                {
                    await dbx.Files.UploadAsync(dbPath, mode: Dropbox.Api.Files.WriteMode.Overwrite.Instance, body: mem);
                }
            }
        }
    }
}
