/*
 * Turns video files into library items for one user collection. Each file travels in a
 * MediaScrappedHistory that carries its MediaToScrap, a log, and lists of added and deleted item
 * ids through every step. ScanAllMedias (fed by Enqueue's queue loop), ManualScrap and
 * CreateEmptyItem all go through ScrapItem. ScrapItem clears stale error entries and old items,
 * checks the folder type, may relocate the file, merges technical info and dispatches by item type
 * to the movie, episode or custom path. The movie and episode paths resolve scraper ids, gather
 * categories, pictures, soundtracks and animated backgrounds, then post PutItemRequests to the
 * shared IRenvetecService, with episodes first finding or creating their show and season.
 * Settings, the title cleaner and the scraper choices are read once in the constructor and reused
 * for every file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Renvetec.BusinessLayer.Cloud;
using Renvetec.BusinessLayer.PathHelpers;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.BusinessLayer.Pictures;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.BusinessLayer.RenvetecNAS;
using Renvetec.BusinessLayer.Scan;
using Renvetec.BusinessLayer.Fill;
using Renvetec.Common;
using Renvetec.Common.Core;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using LogType = Renvetec.Framework.LogType;
using Renvetec.Models.Common;
using ItemType = Renvetec.Api.Common.ItemType;
using PutItem = Renvetec.Api.Common.PutItem;
using PutVideo = Renvetec.Api.Common.PutVideo;
using TechnicalInfo = Renvetec.Api.Common.TechnicalInfo;
using ServerRuntimeType = Renvetec.Api.Common.UdpMessage.ServerRuntimeType;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.BusinessLayer.Analyse;

using Renvetec.BusinessLayer.Scrap.Pictures;
using Renvetec.Api.Common.Results;
using BestTechnicalInfoResult = Renvetec.Api.Common.Results.BestTechnicalInfoResult;

using Renvetec.Models.Configuration;
using Renvetec.BusinessLayer.Mutualisation;
using Renvetec.Common.Scrap.Scraper;
using Renvetec.Common.Scrap.Scraper.Pictures;


using Renvetec.BusinessLayer.Models.Nfo;

using Renvetec.BusinessLayer.AnimatedBackgrounds;
using Renvetec.BusinessLayer.Soundtracks;
using Renvetec.ScraperIdsManagement;
using Microsoft.Win32.SafeHandles;
using ScraperName = Renvetec.Models.Common.ScraperName;
using FolderType = Renvetec.Models.Common.FolderType;
using PictureType = Renvetec.Common.Core.PictureType;
using Group = Renvetec.Common.Core.Group;
using LinkType = Renvetec.Api.Common.LinkType;




namespace Renvetec.BusinessLayer
{
    /// <summary>
    /// Holds no per-file state: everything that changes while a file is processed lives in the
    /// MediaScrappedHistory passed between methods. One instance can therefore handle many files in
    /// sequence, but it keeps the settings it read when it was built.
    /// </summary>
    public class SCAS: IScas
    {
        /// <summary>
        /// User id and collection that scope every repository opened here, every PutItemRequest (as
        /// AuthKey and Collection) and every log entry.
        /// </summary>
        private readonly UserPaths _userPath;
        /// <summary>
        /// Resolved through the service locator when the field is initialised, which happens before
        /// the constructor body runs; every item, season, episode and error list is sent through
        /// its Any overloads.
        /// </summary>
        private readonly Common.IRenvetecService _renvetecService = ServiceLocator.Current.GetInstance<Common.IRenvetecService>();
        /// <summary>
        /// Theme name read from settings once; it is handed to every GeneratePictureTheme call, so
        /// a later theme change needs a new SCAS instance.
        /// </summary>
        private readonly string _usedTheme;
        private readonly ThumbnailPictureHelper _thumbnailPictureHelper;
        /// <summary>
        /// Maps database paths to mounted or fake paths and to their configured folder; ScrapItem
        /// and ScanAllMedias depend on it.
        /// </summary>
        private IPathHelper _pathHelper;
        /// <summary>
        /// Configured in the constructor with the excluded words, then shared by reference with
        /// every MediaToScrap built here, except custom videos, which clear it before Init.
        /// </summary>
        private readonly TitleCleaner _titleCleaner = new TitleCleaner();
        /// <summary>
        /// Holds the movie and TV show scrapers, their category and picture scrapers, all built
        /// from the repository at construction.
        /// </summary>
        private readonly Renvetec.BusinessLayer.Scrap.SettingScrap _settingScrap;

        /// <summary>
        /// Read from settings at construction and fixed for the lifetime of the instance.
        /// </summary>
        public bool IncludeAdult { get; private set; }

        /// <summary>
        /// Culture from settings, used for server-side technical analysis, for picture queries and
        /// for choosing the best picture.
        /// </summary>
        public CultureInfo Culture { get; private set; }

        /// <summary>
        /// Built with the same culture; supplies mutualised types, episode lists by hash and
        /// technical info by hash, and receives the results after each scrap.
        /// </summary>
        public MutualisationManager MutualisationManager { get; private set; }

        /// <summary>
        /// Opens a repository only for the duration of the constructor to read settings; later
        /// methods open their own or receive one from the caller.
        /// </summary>
        public SCAS(UserPaths userPath)
        {
            _userPath = userPath;
            _thumbnailPictureHelper = new ThumbnailPictureHelper(_userPath);
            this._pathHelper = ServiceLocator.Current.GetInstance<IPathHelper>();
            using (var repository = new Repository(_userPath))
            {
                this.Culture = repository.SettingsRepository.GetCulture();
                this.MutualisationManager = new MutualisationManager(Culture);

                this._usedTheme = repository.SettingsRepository.GetDictValue(DatabaseParameters.Theme);

                this._settingScrap = SettingScrapFactory.Create(repository);

                var excludeWords = repository.SettingsRepository.GetDictValue(DatabaseParameters.ExcludedWords);
                var keywordApply = repository.SettingsRepository.GetDictValue<bool>(DatabaseParameters.IsExcludeAtFirstFind);
                // The excluded words and the flag are passed together so the cleaner knows both
                // the words and when to apply them; MediaToScrap.Init later uses this configured
                // cleaner.
                _titleCleaner.InitFromString(excludeWords, keywordApply);

                this.IncludeAdult = repository.SettingsRepository.GetDictValue<bool>(DatabaseParameters.IncludeAdult);
            }
        }

        /// <summary>
        /// Creates a custom item with no scraper id or title of its own. Because the type is
        /// Custom, ScrapItem skips the mutualisation type lookup and ScrapMedia routes it to
        /// ScrapNewCustomVideo. Returns null when ScrapItem returns null or when any exception is
        /// logged.
        /// </summary>
        public async Task<ScanAnalyseResult> CreateEmptyItem(string databasePath, string hash, long size, TechnicalInfo technicalInfoClient)
        {
            using (var repository = new Repository(_userPath))
            {
                try
                {
                    // The mount is disposed after the scrap finishes, so ScrapItem and everything
                    // below it must finish their file access inside this using block.
                    using (MountResult mount = this._pathHelper.GetContextualMediaPath(databasePath, repository))
                    {
                        // IsScanAuto is false, so ScrapItem deletes old items as well as disabling
                        // them and never tries to relocate the file.
                        var mediaScrappedHistory = new MediaScrappedHistory();
                        mediaScrappedHistory.IsScanAuto = false;
                        mediaScrappedHistory.MediaToScrap = new MediaToScrap(null, null, null, null, databasePath, mount.MountedPath, ItemType.Custom, hash, size, _titleCleaner, technicalInfoClient);
                        var result = await ScrapItem(mediaScrappedHistory, repository, mount);
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged with a fixed message instead of the history log, and
                    // the method then falls through to return null.
                    LogFormater.LogMessage(LogType.Error, _userPath.UserId.ToString(), _userPath.Collection, ex, new List<string>() { "Error lors du scrap manuel" });
                }
            }
            return null;
        }

        /// <summary>
        /// Manual scrap with a user-chosen entity. The entity's id, title and season/episode are
        /// seeded into MediaToScrap, so the scrapers start from them instead of guessing from the
        /// file name. A caller may pass an existing history to keep its logs and id lists. A null
        /// entity throws inside the try, gets logged, and the method returns null.
        /// </summary>
        public async Task<ScanAnalyseResult> ManualScrap(string databasePath, string hash, ItemType type, SearchEntity entity, long size, TechnicalInfo technicalInfoClient, MediaScrappedHistory mediaScrappedHistory = null)
        {
            using (var repository = new Repository(_userPath))

            {

                if (mediaScrappedHistory == null)
                {
                    mediaScrappedHistory = new MediaScrappedHistory();
                }
                // Forced to false even on a history passed in by the caller, so a manual scrap
                // always deletes prior items and never relocates or reads mutualised episode
                // lists.
                mediaScrappedHistory.IsScanAuto = false;
                try
                {
                    using (MountResult mount = this._pathHelper.GetContextualMediaPath(databasePath, repository))
                    {
                        mediaScrappedHistory.MediaToScrap = new MediaToScrap(entity.Id, entity.Title, null, entity.SeasonAndEpisode, databasePath, mount.MountedPath, type, hash, size, _titleCleaner, technicalInfoClient);
                        mediaScrappedHistory.AddLog("Manual scrap ");
                        var result = await ScrapItem(mediaScrappedHistory, repository, mount);
                        return result;
                    }

                }
                catch (Exception ex)
                {
                    // The history logs collected so far go into the error log, which shows how far
                    // the scrap got before it failed.
                    LogFormater.LogMessage(LogType.Error, _userPath.UserId.ToString(), _userPath.Collection, ex, mediaScrappedHistory.HistoryLogs);
                }
            }
            return null;
        }

        /// <summary>
        /// Processes one batch in order, reporting progress on the shared TaskItem before each
        /// file. A relocated file is skipped without an error entry. A null result or one with no
        /// edited ids is recorded as a SCAS error. An exception inside the per-file try is logged
        /// and recorded, and the loop goes on. HasToStop is checked only at the start of each
        /// iteration, so a stop request lets the current file finish.
        /// </summary>
        public async Task ScanAllMedias(string roleName, TaskItem scacItem ,params NewMedia[] newMedias)
        {
          
            using (var repository = new Repository(_userPath))
            {
                try
                { 
                    // newMedias.Count() is evaluated on each pass; with an empty array the loop
                    // body never runs and nothing is updated.
                    for (int i = 0; newMedias.Count() > i; i++)
                    {
                        if (scacItem.HasToStop) break;
                        MediaScrappedHistory mediaScrappedHistory = new MediaScrappedHistory();

                        scacItem.Info = newMedias[i].Path;
                        // CurrentValue is incremented before the file is processed, so it counts
                        // files started, including ones that later fail or are skipped.
                        scacItem.CurrentValue++;
                        scacItem.Worker = roleName;
                        scacItem.Update();

                        // GetContextualMediaPath sits outside the inner try. If it throws, the
                        // outer catch ends the whole batch instead of moving on to the next file.
                        using (MountResult mount = this._pathHelper.GetContextualMediaPath(newMedias[i].Path, repository))
                        {
                            // A file that cannot be mounted still goes through with a fake path,
                            // so scraping that relies only on names and hashes can still run.
                            var mountedPath = mount.MountedPath ?? _pathHelper.GetFakePath(newMedias[i].Path);

                            try
                            {
                                mediaScrappedHistory.MediaToScrap = new MediaToScrap(null, null, null, null, newMedias[i].Path, mountedPath, newMedias[i].Type.To<ItemType>(), newMedias[i].Hash, newMedias[i].Size, _titleCleaner, newMedias[i].TechnicalInfo);
                                var result = await ScrapItem(mediaScrappedHistory, repository, mount );

                                if (result != null && result.HasBeenRelocated)
                                {
                                    continue;
                                }

                                if (result == null || result.ItemEdited == null || !result.ItemEdited.Any())
                                {
                                    AddMediaToScasError(mediaScrappedHistory, repository);
                                }

                                continue;
                                
                            }
                            catch (Exception ex)
                            {
                                LogFormater.LogMessage(LogType.Error, repository.UserPaths.UserId.ToString(), repository.UserPaths.Collection, ex, mediaScrappedHistory.HistoryLogs);
                                // MediaToScrap is still null if its constructor threw, and then
                                // there is nothing to record; AddMediaToScasError reads
                                // MediaToScrap without checking it.
                                if (mediaScrappedHistory.MediaToScrap != null)
                                {
                                    AddMediaToScasError(mediaScrappedHistory, repository);
                                }
                                continue;
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    LogFormater.LogMessage(LogType.Error, repository.UserPaths.UserId.ToString(), repository.UserPaths.Collection, ex, new List<string>() { "Erreur pendant ScanAllMedias" });
                }


            }
        }

        /// <summary>
        /// The shared pipeline for one file; steps run in a fixed order. Cleanup of error entries
        /// and old items comes first, before any check that can return null, so existing items at
        /// this path or hash are disabled even when the scrap is then abandoned. Returns null when
        /// no folder matches, when the type cannot fit the folder, or when the type-specific scrap
        /// fails. Returns a result with only HasBeenRelocated set when an auto scan moved the file.
        /// </summary>
        public async Task<ScanAnalyseResult> ScrapItem(MediaScrappedHistory mediaScrappedHistory, Repository repository, MountResult mount)
        {
            //On enlève la vidéo des erreurs du scas à cause de l'ajout
            RemoveFromMediaScasError(mediaScrappedHistory, repository);

            //Removing previous items existing with same path and hash and safe all id's
            mediaScrappedHistory.ItemDeleted.AddRange(this.DeactivateExistingItems(mediaScrappedHistory, repository));

            // Finds the configured library folder that contains the database path; its type drives
            // the compatibility check below.
            var consideredFolder = _pathHelper.GetFolderFromDatabasePath(mediaScrappedHistory.MediaToScrap.DatabasePath, repository);
            if (consideredFolder == null)
            {
                mediaScrappedHistory.AddLog(string.Format("Dossier de config non trouvé pour le fichier {0}", mediaScrappedHistory.MediaToScrap.DatabasePath));
                return null;
            }

            // A custom item keeps its type; other items may have their type replaced by a
            // mutualised one before the folder check uses it.
            if (mediaScrappedHistory.MediaToScrap.ItemType != ItemType.Custom)
            {
                await MutualisationManager.GetTypeFromMutualisation(mediaScrappedHistory);
            }


            //Verification de la compatibilité type / folder
            if (!this.IsFolderAndTypeCompatible(consideredFolder.Type, mediaScrappedHistory))
            {
                mediaScrappedHistory.AddLog(string.Format("Type non compatible détecté: {0} dans dossier de type {1}", mediaScrappedHistory.MediaToScrap.ItemType, consideredFolder.Type));

                // CanMoveFileInCorrectFolder may move the file and rewrite both paths on
                // MediaToScrap, so everything after this point works with the new location.
                if (!this.CanMoveFileInCorrectFolder(mediaScrappedHistory))
                {
                    return null;
                }
            }

            if (mediaScrappedHistory.IsScanAuto)
            {
                bool hasBeenRelocated = await RelocateTask.TryToRelocate(mediaScrappedHistory, repository);
                if (hasBeenRelocated)
                {  //Demande d'update de la db
                    return new ScanAnalyseResult() { HasBeenRelocated = true };
                }
            }

            // Computed after any move above, from the mount that was resolved for the original
            // path.
            string contextualPath = mount.MountedPath ?? _pathHelper.GetFakePath(mediaScrappedHistory.MediaToScrap.DatabasePath);

            // A size of 0 means the caller did not supply one. It is read from disk only outside
            // the cloud runtime, because there the contextual path is not a local file.
            if (mediaScrappedHistory.MediaToScrap.Size == 0 && RenvetecController.ServerRuntimeType != ServerRuntimeType.Cloud)
            {
                mediaScrappedHistory.MediaToScrap.Size = FileHelper.GetFileSize(contextualPath);
                mediaScrappedHistory.AddLog(string.Format("On a tenté de récupérer la taille : taille trouvée={0}", mediaScrappedHistory.MediaToScrap.Size));
            }

            // Runs before ScrapMedia, so the PutVideo built later carries the merged client and
            // server technical info.
            await MergeTechnicalInfoClientServer(contextualPath, mediaScrappedHistory, Culture);
           
            var result = await ScrapMedia(mediaScrappedHistory, repository);
            // Called even when result is null, so the mutualisation manager always receives this
            // history and its scraper name.
            MutualisationManager.MutualiseResultFromScas(_userPath, mediaScrappedHistory, mediaScrappedHistory.ScraperName, result);
            return result;
        }

        /// <summary>
        /// Decides whether a file whose type does not match its folder may continue. On a
        /// RenvetecNAS with the file inside the NAS, it moves the file to the movies or TV shows
        /// folder and returns true, or returns false if the move failed. Off the NAS, a Movie is
        /// switched to TVShowEpisode and an episode to Movie, but the method still returns false.
        /// The caller therefore stops, and ScanAllMedias files the error under the switched type.
        /// Custom items always pass.
        /// </summary>
        private bool CanMoveFileInCorrectFolder(MediaScrappedHistory mediaScrappedHistory)
        {
            switch (mediaScrappedHistory.MediaToScrap.ItemType)
            {
                case ItemType.Movie:
                    if (RenvetecNASHelper.IsRenvetecNAS() && PathHelper.IsFolderInRenvetecNas(mediaScrappedHistory.MediaToScrap.ContextualPath))
                    {
                        string newPath = RenvetecNASHelper.ChangePathToMoviesFolder(mediaScrappedHistory.MediaToScrap.ContextualPath);
                        var errorHelper = ErrorCode.Success;
                        // MoveVideoToNewLocation reports through the callback; it can overwrite
                        // newPath with the path actually used, which is why newPath is reassigned
                        // there before being stored.
                        FileHelper.MoveVideoToNewLocation(mediaScrappedHistory.MediaToScrap.ContextualPath, newPath, (e, c) => { errorHelper = e; newPath = c; });
                        if (errorHelper != ErrorCode.Success)
                        {
                            mediaScrappedHistory.AddLog(string.Format("Impossible de déplacer le fichier dans le dossier des films : {0} avec {1}", errorHelper, newPath));
                            return false;
                        }
                        // Database and contextual paths are set to the same new value, so the
                        // file's database path now points at the moved location.
                        mediaScrappedHistory.MediaToScrap.ContextualPath = mediaScrappedHistory.MediaToScrap.DatabasePath = newPath;
                        mediaScrappedHistory.AddLog(string.Format("Fichier déplacé dans dossier des films : {0}", newPath));
                        return true;
                    }
                    else
                    {
                        mediaScrappedHistory.MediaToScrap.ItemType = ItemType.TVShowEpisode;
                    }
                    break;
                    case ItemType.TVShowEpisode:
                    if (RenvetecNASHelper.IsRenvetecNAS() && PathHelper.IsFolderInRenvetecNas(mediaScrappedHistory.MediaToScrap.ContextualPath))
                    {
                        string newPath = RenvetecNASHelper.ChangePathToTvShowFolder(mediaScrappedHistory.MediaToScrap.ContextualPath);
                        var errorHelper = ErrorCode.Success;
                        FileHelper.MoveVideoToNewLocation(mediaScrappedHistory.MediaToScrap.ContextualPath, newPath, (e, c) => { errorHelper = e; newPath = c; });
                        if (errorHelper != ErrorCode.Success)
                        {
                            mediaScrappedHistory.AddLog(string.Format("Impossible de déplacer le fichier dans le dossier des Séries : {0} avec {1}", errorHelper, newPath));
                            return false;
                        }
                        mediaScrappedHistory.MediaToScrap.ContextualPath = mediaScrappedHistory.MediaToScrap.DatabasePath = newPath;
                        mediaScrappedHistory.AddLog(string.Format("Fichier déplacé dans dossier des Tvshows : {0}", newPath));
                        return true;
                    }
                    else
                    {
                        mediaScrappedHistory.MediaToScrap.ItemType = ItemType.Movie;
                    }
                    break;
                case ItemType.Custom:
                    mediaScrappedHistory.AddLog("On ne déplace pas la vidéo custom");
                    return true;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Compatibility table: Movie and Custom folders accept Movie or Custom items, TVShow
        /// folders accept only TVShowEpisode items, and any other folder type accepts nothing. For
        /// example, an episode found in a Movie folder returns false.
        /// </summary>
        private bool IsFolderAndTypeCompatible(FolderType folderType, MediaScrappedHistory mediaScrappedHistory)
        {
            switch (folderType)
            {
                case FolderType.Movie:
                case FolderType.Custom:
                    if (mediaScrappedHistory.MediaToScrap.ItemType != ItemType.Movie && mediaScrappedHistory.MediaToScrap.ItemType != ItemType.Custom /*pour le scrap manuel*/)
                    {
                        return false;
                    }
                    return true;
                case FolderType.TVShow:
                    if (mediaScrappedHistory.MediaToScrap.ItemType != ItemType.TVShowEpisode)
                    {
                        return false;
                    }
                    return true;
                default:
                    return false;
            }

        }

        /// <summary>
        /// Dispatches by the possibly corrected item type. Types other than Movie, TVShowEpisode
        /// and Custom, such as TVShow, get a log line and a null result.
        /// </summary>
        private async Task<ScanAnalyseResult> ScrapMedia(MediaScrappedHistory mediaScrappedHistory, Repository repository)
        {
            switch (mediaScrappedHistory.MediaToScrap.ItemType)
            {
                case ItemType.Movie:
                    return await this.ScrapNewMovie(mediaScrappedHistory, repository);
                case ItemType.TVShowEpisode:
                    return await this.ScrapNewEpisode(mediaScrappedHistory, repository);
                case ItemType.Custom:
                    mediaScrappedHistory.AddLog(string.Format("Scrap d'un item custom type={0}", mediaScrappedHistory.MediaToScrap.ItemType));
                    return await this.ScrapNewCustomVideo(mediaScrappedHistory);
            }

            mediaScrappedHistory.AddLog(string.Format("Aucun scrap adéquat trouvé type={0}", mediaScrappedHistory.MediaToScrap.ItemType));
            return null;
        }

        /// <summary>
        /// The scraper name and the type are set before Init, so Init works with the final type;
        /// ScanAnalyseSaveMovie may later replace the scraper name with Renvetec.
        /// </summary>
        private async Task<ScanAnalyseResult> ScrapNewMovie(MediaScrappedHistory mediaScrappedHistory, Repository repository)
        {
            mediaScrappedHistory.ScraperName = _settingScrap.MovieScraper.Name;
            mediaScrappedHistory.MediaToScrap.ItemType = ItemType.Movie;
            mediaScrappedHistory.MediaToScrap.Init();

            mediaScrappedHistory.AddLog(string.Format("Scrap d'un film type={0} avec le scrapper {1}", mediaScrappedHistory.MediaToScrap.ItemType, mediaScrappedHistory.ScraperName));

            var newMovie = await this.ScanAnalyseSaveMovie(repository, mediaScrappedHistory);

            return newMovie;
        }

        /// <summary>
        /// Same order as the movie path: scraper name and type are set first, then Init;
        /// ScanAnalyseSaveTvEpisode does the lookup, show and season creation.
        /// </summary>
        private async Task<ScanAnalyseResult> ScrapNewEpisode(MediaScrappedHistory mediaScrappedHistory, Repository repository)
        {
            mediaScrappedHistory.ScraperName = _settingScrap.TvShowScraper.Name;
            mediaScrappedHistory.MediaToScrap.ItemType = ItemType.TVShowEpisode;
            mediaScrappedHistory.MediaToScrap.Init();

            mediaScrappedHistory.AddLog(string.Format("Scrap d'épisode type={0} avec le scrapper {1}", mediaScrappedHistory.MediaToScrap.ItemType, mediaScrappedHistory.ScraperName));

            var newEpisode = await this.ScanAnalyseSaveTvEpisode(repository, mediaScrappedHistory);

            return newEpisode;
        }

        /// <summary>
        /// Builds a bare item plus video directly, with no scraper or pictures, under the
        /// configured user and collection, and a fresh Guid shared by PutItem and PutVideo. Returns
        /// null if the service returns nothing or an error code. If NewItemsId is null, the result
        /// has no ItemEdited, and ScanAllMedias then records the file as an error.
        /// </summary>
        private async Task<ScanAnalyseResult> ScrapNewCustomVideo(MediaScrappedHistory mediaScrappedHistory)
        {
            mediaScrappedHistory.ScraperName = Renvetec.Models.Common.ScraperName.Unknown;
            mediaScrappedHistory.MediaToScrap.ItemType = ItemType.Custom;
            mediaScrappedHistory.MediaToScrap.TitleCleaner = null;// on n'a pas besoin de nettoyer le titre car on à déjà un bon titre
            mediaScrappedHistory.MediaToScrap.Init();
            mediaScrappedHistory.AddLog(string.Format("Création d'un item custom : type={0} Title={1}", mediaScrappedHistory.MediaToScrap.ItemType, mediaScrappedHistory.MediaToScrap.Title));

            var putItemRequest = new PutItemRequest
            {
                ApiKey = ApiKeys.LocalServer,
                AuthKey = _userPath.UserId,
                Collection = _userPath.Collection
            };


            putItemRequest.PutItem = new PutItem
            {
                Modification = DateTime.UtcNow.Ticks,
                Creation = DateTime.UtcNow.Ticks,
                Id = Guid.NewGuid(),
                Title = mediaScrappedHistory.MediaToScrap.Title,
                Type = ItemType.Custom
            };
            putItemRequest.PutVideo = new PutVideo
            {
                Id = putItemRequest.PutItem.Id,
                Path = mediaScrappedHistory.MediaToScrap.DatabasePath,
                Hash = mediaScrappedHistory.MediaToScrap.Hash,
                TechnicalInfo = mediaScrappedHistory.MediaToScrap.TechnicalInfo
            };

            var putItemResult = await _renvetecService.Any(putItemRequest);

            if (putItemResult == null || putItemResult.ErrorCode != ErrorCode.Success) return null;

            var result = new ScanAnalyseResult();
            if (putItemResult.NewItemsId != null)
            {
                mediaScrappedHistory.ItemAdded.AddRange(putItemResult.NewItemsId);
                var itemsEdited = new List<Guid>();
                itemsEdited.AddRange(mediaScrappedHistory.ItemAdded);
                itemsEdited.AddRange(mediaScrappedHistory.ItemDeleted);
                // Edited ids are the union of new ids and the ids disabled or deleted earlier in
                // ScrapItem, with duplicates removed, so clients refresh both.
                result.ItemEdited = itemsEdited.Distinct().ToArray();
            }

            return result;
        }

        /// <summary>
        /// Clears any earlier failure record for this file, matched separately by hash and by path,
        /// so an entry matching either one is removed. ScrapItem calls it first, and ScanAllMedias
        /// re-adds an entry if this attempt fails too.
        /// </summary>
        private void RemoveFromMediaScasError(MediaScrappedHistory mediaScrappedHistory, Repository repository)
        {
            if (mediaScrappedHistory == null || mediaScrappedHistory.MediaToScrap == null) return;

            repository.MediaScasErrorRepository.DeleteMediaScasErrorByHash(mediaScrappedHistory.MediaToScrap.Hash);
            repository.MediaScasErrorRepository.DeleteMediaScasErrorByPath(mediaScrappedHistory.MediaToScrap.DatabasePath);
            repository.SaveChanges();
            mediaScrappedHistory.AddLog(string.Format("Suppression des entrées dans MediaScassError : Hash {0}, Path {1}", mediaScrappedHistory.MediaToScrap.Hash, mediaScrappedHistory.MediaToScrap.DatabasePath));
        }

        /// <summary>
        /// Deactivate id's of logical media (By file hash and path owner)
        /// </summary>
        /// <param name="mediaScrappedHistory"></param>
        /// <param name="repository"></param>
        private HashSet<Guid> DeactivateExistingItems(MediaScrappedHistory mediaScrappedHistory, Repository repository)
        {
            HashSet<Guid> ids = new HashSet<Guid>();
            ids.UnionWith(this.DeactivateOldItem(repository, mediaScrappedHistory.MediaToScrap.Hash, mediaScrappedHistory.MediaToScrap.DatabasePath));
            mediaScrappedHistory.AddLog(string.Format("Désactivation des items existants : Hash {0}, Path {1}", mediaScrappedHistory.MediaToScrap.Hash, mediaScrappedHistory.MediaToScrap.DatabasePath));

            if (!mediaScrappedHistory.IsScanAuto)
            {
                ids.UnionWith(this.DeleteOldItem(repository, mediaScrappedHistory.MediaToScrap.Hash, mediaScrappedHistory.MediaToScrap.DatabasePath));
                mediaScrappedHistory.AddLog(string.Format("Suppression des items existants : Hash {0}, Path {1}", mediaScrappedHistory.MediaToScrap.Hash, mediaScrappedHistory.MediaToScrap.DatabasePath));
            }
            return ids;
        }

        /// <summary>
        /// Gathers item ids by path and by hash. The returned list may hold an id twice when both
        /// queries match it, but the disable call gets a distinct array. With no matches nothing is
        /// disabled and an empty list is returned.
        /// </summary>
        private List<Guid> DeactivateOldItem(Repository repository, string hash, string databasePath)
        {
            List<Guid> ids = repository.ItemRepository.GetItemByPath(databasePath).Select(k => k.Id).ToList();
            ids.AddRange(repository.ItemRepository.GetItemByHash(hash).Select(k => k.Id).ToList());

            if (ids.Any())
            {
                var mediaToDeleteTask = new MediaToDeleteTask(repository);
                mediaToDeleteTask.DisableMedia(new Renvetec.BusinessLayer.UserPaths(repository.UserPaths.UserId, repository.UserPaths.Collection), ids.Distinct().ToArray());
            }
            return ids;
        }
        /// <summary>
        /// Deletes by video id, looking videos up by path and by hash, and saves once after the
        /// loop. It returns every matched id, repeats included.
        /// </summary>
        private List<Guid> DeleteOldItem(Repository repository, string hash, string databasePath)
        {
            List<Renvetec.Models.Video> videos = repository.VideoRepository.GetVideosFromPath(databasePath).ToList();
            videos.AddRange(repository.VideoRepository.GetVideosFromHash(hash));

            if (videos.Any())
            {
                foreach (var video in videos.Distinct())
                {
                    repository.ItemRepository.Delete(video.Id, false);
                }
                repository.SaveChanges();
            }
            return videos.Select(k => k.Id).ToList();
        }

        /// <summary>
        /// Recupère les informations techniques du serveur si le serveur le supporte
        /// </summary>
        /// <param name="contextualPath"></param>
        /// <param name="mediaScrappedHistory"></param>
        /// <param name="Culture"></param>
        /// <returns></returns>
        private async Task MergeTechnicalInfoClientServer(string contextualPath, MediaScrappedHistory mediaScrappedHistory, CultureInfo Culture)
        {
            var technicalInfoServer = await AnalyseHelper.GetInfo(contextualPath, mediaScrappedHistory.MediaToScrap.Size, Culture);

            if (technicalInfoServer != null)
            {
                if (mediaScrappedHistory.MediaToScrap.TechnicalInfo != null)
                {
                    mediaScrappedHistory.AddLog("Merge info techniques : ");
                    mediaScrappedHistory.AddLog(string.Format("Info techniques origines : {0}", mediaScrappedHistory.MediaToScrap.TechnicalInfo));
                    mediaScrappedHistory.AddLog(string.Format("Info techniques serveur : {0}", technicalInfoServer));

                    mediaScrappedHistory.MediaToScrap.TechnicalInfo.MergeTechnicalInformation(technicalInfoServer);
                    mediaScrappedHistory.AddLog(string.Format("Résultats : {0}", mediaScrappedHistory.MediaToScrap.TechnicalInfo));


                    
                }
                else
                {
                    mediaScrappedHistory.MediaToScrap.TechnicalInfo = technicalInfoServer;
                    mediaScrappedHistory.AddLog("Récupère les informations techniques du serveur :");
                    mediaScrappedHistory.AddLog(string.Format("{0}", mediaScrappedHistory.MediaToScrap.TechnicalInfo));
                }
                    
                
            }
            else
            {
                mediaScrappedHistory.AddLog("Impossible de récupérer les informations techniques du serveur");
            }
        }

        /// <summary>
        /// Records a failed file for later retry or display. Only TVShowEpisode is kept as such;
        /// Movie, Custom and any other type are stored as Movie. The LastMediasScasErrorUpdate
        /// setting is stamped with the current UTC ticks in the same save, so readers can tell the
        /// list changed.
        /// </summary>
        private void AddMediaToScasError(MediaScrappedHistory mediaToScrapsError , Repository repository)
        {
            if ( mediaToScrapsError == null || repository == null) return;

            Renvetec.Models.Common.ItemType type = Renvetec.Models.Common.ItemType.Movie;
            if(mediaToScrapsError.MediaToScrap.ItemType == ItemType.TVShowEpisode)
            {
                type = Renvetec.Models.Common.ItemType.TVShowEpisode;
            }

            repository.MediaScasErrorRepository.AddMediaScasError(mediaToScrapsError.MediaToScrap.DatabasePath, type, mediaToScrapsError.MediaToScrap.Hash);
            repository.SettingsRepository.SetDictValue(DatabaseParameters.LastMediasScasErrorUpdate, DateTime.UtcNow.Ticks);
            repository.SaveChanges();
        }

        /// <summary>
        /// Turns each history into an API MediaScasError (database path, item type, hash) and sends
        /// the whole array in one SetScasErrorRequest for this user and collection.
        /// </summary>
        private void UpdateMediaScasError(List<MediaScrappedHistory> mediaToScrapsError)
        {
            var errors = new List<Renvetec.Api.Common.MediaScasError>();

            foreach (var error in mediaToScrapsError)
            {
                var e = new Renvetec.Api.Common.MediaScasError();
                e.Path = error.MediaToScrap.DatabasePath;
                e.Type = error.MediaToScrap.ItemType;
                e.Hash = error.MediaToScrap.Hash;
                errors.Add(e);
            }

            this._renvetecService.Any(
                new Renvetec.Api.Common.Requests.SetScasErrorRequest
                {
                    ApiKey = ApiKeys.LocalServer,
                    AuthKey = _userPath.UserId,
                    Collection = _userPath.Collection,
                    Errors = errors.ToArray()
                });
            return;
        }

        /// <summary>
        /// Movie path. Runs the movie scrap action, maps its id to a ZMediaDbId, optionally renames
        /// the file, gathers categories, soundtracks, pictures and animated background, then posts
        /// the item. Any missing step returns null. No scraper id, no ids record, or a ZMediaDbId
        /// that is null or 0 all end the scrap.
        /// </summary>
        private async Task<ScanAnalyseResult> ScanAnalyseSaveMovie(Repository repository, MediaScrappedHistory mediaScrappedHistory)
        {

            if ((mediaScrappedHistory == null ) || (mediaScrappedHistory.MediaToScrap == null))
            {
                return null;
            }
            ScanAnalyseResult scanAnalyseResult = new ScanAnalyseResult();

            //NFO
            var scrapMovieAction = new ActionScrapMovie(mediaScrappedHistory, _settingScrap.MovieScraper, this);

            var newMovie = await scrapMovieAction.Execute();
            //END NFO

            if (newMovie == null)
            {
                return null;
            }

            // Falls back to the cleaned file title when the scraper returned none; the title is
            // needed for the rename and the request.
            if (string.IsNullOrEmpty(newMovie.Title))
            {
                newMovie.Title = mediaScrappedHistory.MediaToScrap.Title;
            }
            //Menu les id trouvée côtés NFO
            mediaScrappedHistory.MediaToScrap.Id = newMovie.Id;
            IdsGenericItem scraperIds;
            if (!string.IsNullOrWhiteSpace(mediaScrappedHistory.MediaToScrap.Id))
            {
                scraperIds = ScraperIdsController.Instance.GetScraperIds(mediaScrappedHistory.MediaToScrap.Id, mediaScrappedHistory.MediaToScrap.ItemType, _settingScrap.MovieScraper.Name, repository);
                if (scraperIds != null && scraperIds.ZMediaDbId != null && scraperIds.ZMediaDbId != 0)
                {
                    // From here the movie is identified by its ZMediaDbId under
                    // ScraperName.Renvetec. Pictures, categories and mutualisation below all use
                    // this id, not the scraper's own.
                    newMovie.Id = scraperIds.ZMediaDbId.ToString();
                    newMovie.ScraperName = ScraperName.Renvetec;
                    mediaScrappedHistory.MediaToScrap.Id = newMovie.Id;
                    mediaScrappedHistory.ScraperName = ScraperName.Renvetec;

                        // The rename runs before the request is built, because the rename can
                        // change DatabasePath and ContextualPath, which the request and the
                        // picture search then use.
                        if (!await this.RenameFileIfNeeded(repository, mediaScrappedHistory, newMovie.Title))
                        {
                            return null;
                        }

                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            // Categories are looked up with the remapped id and scraper name; a null array is
            // allowed and only skips the log line.
            string[] categories = await _settingScrap.MovieCategopryScraper.GetCategories(newMovie.Id, newMovie.Language, ItemType.Movie, newMovie.ScraperName);
            if (categories != null)
            {
                mediaScrappedHistory.AddLog(string.Format("{0} catégorie(s) trouvée(s)", categories.Count()));
            }

            //Mapping Item
            var moviesHelper = new Fill.FillMovieHelper(_userPath);
            var newPutItemRequest = moviesHelper.CreatePutItemRequest(repository, _settingScrap.MovieScraper, mediaScrappedHistory, newMovie,  categories);

            //mappint soundtrackid
            await this.AddSoundtrackToItem(mediaScrappedHistory, newPutItemRequest);

            //mapping folderpicture
            newPutItemRequest.PutItem.Background = await this.BackdropPicture(newPutItemRequest.PutItem.Id, _settingScrap.MoviePictureScraper, ItemType.Movie, newMovie.Id, ScraperName.Renvetec, mediaScrappedHistory.MediaToScrap.ContextualPath);
            // Both pictures use the contextual path, so a local file next to the video can be
            // picked before any download.
            newPutItemRequest.PutItem.Poster = await this.FolderPicture(newPutItemRequest.PutItem.Id, _settingScrap.MoviePictureScraper, ItemType.Movie, newMovie.Id, ScraperName.Renvetec, mediaScrappedHistory.MediaToScrap.ContextualPath);

            var animatedBackgroundManager = Renvetec.BusinessLayer.AnimatedBackgrounds.AnimatedBackgroundManagerFactory.Create(repository.UserPaths.UserId, repository.UserPaths.Collection);
            // Reads scraperIds here; it is non-null because every branch that left it unassigned
            // or null has already returned.
            newPutItemRequest.PutItem.AnimatedBackgroundId = AnimatedBackgroundHelper.GetAnimatedBackgroundId(animatedBackgroundManager , ItemType.Movie, scraperIds.ZMediaDbId.ToString());
            mediaScrappedHistory.AddLog(string.Format("Images : Background={0} Poster={1}", newPutItemRequest.PutItem.Background, newPutItemRequest.PutItem.Poster));
            await _thumbnailPictureHelper.GeneratePictureTheme(newPutItemRequest.PutItem.Background, newPutItemRequest.PutItem.Poster, _usedTheme, ItemType.Movie);

            // Built while the PutVideo still carries the technical info from the client and server
            // merge, before ProcessWithTechnicalInfo reassigns it.
            var mutualisationInformation = new MutualisationInformation(newPutItemRequest.PutItem.Title, newPutItemRequest.PutVideo.Hash, ItemType.Movie, newPutItemRequest.PutVideo.TechnicalInfo, ScraperName.Renvetec, newMovie.Id);

            //On informe que technique peut modifier les info si on a déjà des ifno dans la base points ref
           await this.ProcessWithTechnicalInfo(newPutItemRequest.PutVideo);

            var newMediaResult = await _renvetecService.Any(newPutItemRequest);
            if (newMediaResult == null || newMediaResult.ErrorCode != ErrorCode.Success)
            {
                mediaScrappedHistory.AddLog(string.Format("Une erreur est survenu lors de l'insertion de l'item : ErrorCode={0}", newMediaResult?.ErrorCode));
                return null;
            }

            if (newMediaResult.NewItemsId != null)
            {
                mediaScrappedHistory.ItemAdded.AddRange(newMediaResult.NewItemsId);
                var itemsEdited = new List<Guid>();
                itemsEdited.AddRange(mediaScrappedHistory.ItemAdded);
                itemsEdited.AddRange(mediaScrappedHistory.ItemDeleted);
                scanAnalyseResult.ItemEdited = itemsEdited.Distinct().ToArray();
            }

            // Mutualisation info is queued only after a successful insert; ScrapItem hands the
            // whole list to the mutualisation manager.
            mediaScrappedHistory.InformationToMutualize.Add(mutualisationInformation);
            return scanAnalyseResult;
        }

        /// <summary>
        /// Returns true when there is nothing to do: renaming is disabled, or the path is not a
        /// share on this RenvetecNAS host. Otherwise it asks the cloud for the English title by Id
        /// and uses the given title if that comes back empty. It then moves the file and points
        /// both paths at the new name. A failed move or any exception returns false, and the movie
        /// path then aborts.
        /// </summary>
        private async Task<bool> RenameFileIfNeeded(Repository repository, MediaScrappedHistory mediaScrappedHistory, string title, string episodes = "")
        {
           
            try
            {
                var rename = repository.SettingsRepository.GetDictValue<bool>(DatabaseParameters.RenameFileOnNasWhenScan);
                if (rename != true)
                {
                    mediaScrappedHistory.AddLog(string.Format("L'utilisateur ne veut pas renommer bool={0}", rename));
                    return true;
                }

                if (!this.isServerRenvetecNasContext(mediaScrappedHistory.MediaToScrap.DatabasePath))
                {
                    mediaScrappedHistory.AddLog("On n'est pas dans le contexte attendu pour un renommage");
                    return true;
                }

                ICloudVideoIdToTitle cloudVideoIdToTitle = ServiceLocator.Current.GetInstance<ICloudVideoIdToTitle>();
                string cloudTitle;
                ItemType type = mediaScrappedHistory.MediaToScrap.ItemType;
                // For episodes the Id on MediaToScrap is the show's id at this point, so the title
                // is looked up as a TVShow.
                if (mediaScrappedHistory.MediaToScrap.ItemType == ItemType.TVShowEpisode)
                {
                    type = ItemType.TVShow;
                }


                cloudTitle = await cloudVideoIdToTitle.Get(mediaScrappedHistory.MediaToScrap.Id, type, "en-US");

                string newContextualPath;
                if (!string.IsNullOrEmpty(cloudTitle))
                {
                    mediaScrappedHistory.AddLog(string.Format("Titre anglais récupéré : {0}", cloudTitle));
                    newContextualPath = RenvetecNASHelper.RenameFileOnRenvetecNasWithTitle(mediaScrappedHistory.MediaToScrap.ContextualPath, cloudTitle, episodes);
                }
                else
                {
                    newContextualPath = RenvetecNASHelper.RenameFileOnRenvetecNasWithTitle(mediaScrappedHistory.MediaToScrap.ContextualPath, title, episodes);
                }
                
                mediaScrappedHistory.AddLog(string.Format("Nouveau nom de fichier : {0}", newContextualPath));

                var errorHelper = ErrorCode.Success;
                // The callback may replace newContextualPath with the path the helper actually
                // used; that value, not the planned one, is stored below.
                FileHelper.MoveVideoToNewLocation(mediaScrappedHistory.MediaToScrap.ContextualPath, newContextualPath, (e, c) => { newContextualPath = c; errorHelper = e; });
                if (errorHelper != ErrorCode.Success)
                {
                    mediaScrappedHistory.AddLog(string.Format("Une erreur s'est produit lors du déplacement du fichier : {0}", errorHelper.ToString()));
                    return false;
                }

                mediaScrappedHistory.MediaToScrap.ContextualPath = newContextualPath;
                mediaScrappedHistory.MediaToScrap.DatabasePath = newContextualPath;
            }
            catch (Exception ex)
            {
                mediaScrappedHistory.AddLog("Exception dans RenameFileIfNeeded");
                LogFormater.LogMessage(LogType.Error, repository.UserPaths.UserId.ToString(), repository.UserPaths.Collection, ex, mediaScrappedHistory.HistoryLogs);
                return false;
            }

            mediaScrappedHistory.AddLog("Fichier déplacé");
            return true;
        }

        /// <summary>
        /// True only when the path's first backslash-separated segment equals this machine's DNS
        /// host name, ignoring case, and the machine is a RenvetecNAS. For example,
        /// \\nas1\videos\a.mkv splits into nas1, videos and a.mkv and matches on a host named NAS1.
        /// A path of only backslashes leaves the list empty and First throws; inside
        /// RenameFileIfNeeded that ends in the catch and returns false.
        /// </summary>
        public bool isServerRenvetecNasContext(string path)
        {
            if(string.IsNullOrEmpty(path))
            {
                return false;
            }

            var splittedPath = path.Split(new string[] {"\\"}, StringSplitOptions.RemoveEmptyEntries).ToList();

            string hostname = Dns.GetHostName();

            if (splittedPath.First().ToLowerInvariant() != hostname.ToLowerInvariant() || !RenvetecNASHelper.IsRenvetecNAS())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds or creates the show for an episode. The show is first looked up in the database by
        /// the scraper's own id and name. Only when it is new is the id mapped to a ZMediaDbId,
        /// which must have a value. The show is then created and the repository saved. Returns null
        /// when the scrap or the mapping fails, or when creation failed (that case is also logged
        /// as an error).
        /// </summary>
        private async Task<Item> ScanAnalyseSaveTvShow(MediaScrappedHistory mediaScrappedHistory, Repository repository)
        {
            var scrapTvShowAction = new ActionScrapTVShow(mediaScrappedHistory, _settingScrap.TvShowScraper, this);
            var newSerie = await scrapTvShowAction.Execute();

            if (newSerie == null)
            {
                mediaScrappedHistory.AddLog(string.Format("Aucune série trouvé avec {0}", _settingScrap.TvShowScraper));
                return null;
            }
            
            
            mediaScrappedHistory.MediaToScrap.Id = newSerie.Id;
            mediaScrappedHistory.AddLog(string.Format("Série trouvé avec {0} Titre={1}" , _settingScrap.TvShowScraper, newSerie.Title));

            // Checked before the ZMediaDbId mapping, with the id and name the TV scraper returned.
            var tvShow = this.GetTvShowAlreadyInDatabase(mediaScrappedHistory, repository, newSerie.Id, newSerie.ScraperName);
            if (tvShow != null)
            {
                mediaScrappedHistory.AddLog(string.Format("Série déjà existante Title={0}", tvShow.Title));
                return tvShow;
            }


            if (!string.IsNullOrWhiteSpace(mediaScrappedHistory.MediaToScrap.Id))
            {
                   
                var scraperIds = ScraperIdsController.Instance.GetScraperIds(mediaScrappedHistory.MediaToScrap.Id, mediaScrappedHistory.MediaToScrap.ItemType, _settingScrap.TvShowScraper.Name, repository);

                if (scraperIds != null)
                {
                    // Unlike the movie path, a ZMediaDbId of 0 is accepted here; only a missing
                    // value stops creation.
                    if (scraperIds.ZMediaDbId.HasValue)
                    {
                        newSerie.Id = scraperIds.ZMediaDbId.Value.ToString();
                        newSerie.ScraperName = ScraperName.Renvetec;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }




            
            var newTvShow = await this.CreateNewTvShow(mediaScrappedHistory, repository, newSerie);
            repository.SaveChanges();
            if (newTvShow == null)
            {
                LogFormater.LogMessage(LogType.Error, repository.UserPaths.UserId.ToString(), repository.UserPaths.Collection, new Exception("La série est null"), mediaScrappedHistory.HistoryLogs);
            }
            else
            {
                mediaScrappedHistory.AddLog(string.Format("Série créée Title={0}", newTvShow.Title));
            }
            return newTvShow;
        }

        /// <summary>
        /// A show found but disabled has its id added to ItemAdded, so it is reported among the
        /// edited ids like a newly added item.
        /// </summary>
        private Item GetTvShowAlreadyInDatabase(MediaScrappedHistory mediaScrappedHistory, Repository repository, string id, ScraperName scraperName)
        {
            var tvShow = ScraperIdsController.Instance.GetItemByScraperId(repository,id, scraperName, Renvetec.Models.Common.ItemType.TVShow);

            if (tvShow != null && tvShow.Type == Renvetec.Models.Common.ItemType.TVShow && tvShow.IsDisabled)
            {
                //type tvshow a recup car desactive
                mediaScrappedHistory.ItemAdded.Add(tvShow.Id);
            }
            return tvShow;
        }

        /// <summary>
        /// Builds the show item around a new PutScraper whose ItemId becomes the item id.
        /// Enum.TryParse converts ScraperName.Renvetec by name between the models and API enums,
        /// and null is returned if the API enum has no member of that name. The put result is not
        /// checked. The id is added to ItemAdded in any case, and the returned item is read back
        /// from the repository by ItemId.
        /// </summary>
        private async Task<Item> CreateNewTvShow(MediaScrappedHistory mediaScrappedHistory, Repository repository, ITVShow newSerie)
        {
            mediaScrappedHistory.AddLog(string.Format("Création de la série id={0} title={1}", newSerie.Id, newSerie.Title));
            Renvetec.Api.Common.ScraperName api;
            if (!Enum.TryParse(ScraperName.Renvetec.ToString(), out api))
            {
                return null;
            }

            var newScraper = new PutScraper
            {
                Id = Guid.NewGuid(),
                ItemId = Guid.NewGuid(),
                ScraperName = api,
                ScraperId = newSerie.Id

            };
            var tvShowHelper = new Fill.FillTVShowHelper();
            // The item type passed is the history's type, which is TVShow for both callers
            // (ScanAnalyseSaveTvEpisode and CreateTvShow).
            var newTvShow = tvShowHelper.FillItemTvShow(newScraper.ItemId, DateTime.UtcNow.Ticks, mediaScrappedHistory.MediaToScrap.ItemType, DateTime.UtcNow.Ticks);

            newTvShow.Title = newSerie.Title;
            newTvShow.ItemScraper = newScraper;
            newTvShow.ItemCategories = await GetTvShowPutItemCategories(mediaScrappedHistory, repository, newSerie, newScraper.ItemId);
            newTvShow.Background = await this.BackdropPicture(newTvShow.Id, _settingScrap.TvShowPictureScraper, ItemType.TVShow, newSerie.Id, ScraperName.Renvetec, mediaScrappedHistory.MediaToScrap.ContextualPath);
            newTvShow.Poster = await this.FolderPicture(newTvShow.Id, _settingScrap.TvShowPictureScraper, ItemType.TVShow, newSerie.Id, ScraperName.Renvetec, mediaScrappedHistory.MediaToScrap.ContextualPath);
            mediaScrappedHistory.AddLog(string.Format("Images de série Background={0} Poster={1}", newTvShow.Background, newTvShow.Poster));

            var animatedBackgroundManager = Renvetec.BusinessLayer.AnimatedBackgrounds.AnimatedBackgroundManagerFactory.Create(repository.UserPaths.UserId, repository.UserPaths.Collection);
            newTvShow.AnimatedBackgroundId = AnimatedBackgroundHelper.GetAnimatedBackgroundId(animatedBackgroundManager, ItemType.TVShow, newSerie.Id);

            await _thumbnailPictureHelper.GeneratePictureTheme(newTvShow.Background, newTvShow.Poster, _usedTheme, ItemType.TVShow);

            var newPutItemRequest = new PutItemRequest()
            {
                ApiKey = ApiKeys.LocalServer,
                AuthKey = _userPath.UserId,
                PutItem = newTvShow,
                Collection = _userPath.Collection,
                DateTime = string.Format("{0:d19}", newTvShow.Creation)
            };

            // Must run after ItemScraper is set, because AddSoundtrackToItem reads the scraper
            // name and id from it.
            await this.AddSoundtrackToItem(mediaScrappedHistory, newPutItemRequest);

            await _renvetecService.Any(newPutItemRequest);

            mediaScrappedHistory.ItemAdded.Add(newPutItemRequest.PutItem.Id);

            //Mutualiser les infos de series auss

            ScraperName scraperName;
            // Converts the API scraper name back to the models enum by name for mutualisation.
            // Show-level mutualisation has no hash or technical info.
            if (!Enum.TryParse(newTvShow.ItemScraper.ScraperName.ToString(), out scraperName))
            {
                return null;
            }
            mediaScrappedHistory.InformationToMutualize.Add(new MutualisationInformation(newPutItemRequest.PutItem.Title, null, ItemType.TVShow, null, scraperName, newTvShow.ItemScraper.ScraperId));

            return repository.ItemRepository.GetItem(newScraper.ItemId);
        }

        /// <summary>
        /// Each category name from the scraper may match several local categories, and each match
        /// becomes its own PutItemCategory for the given item. A null list gives an empty array;
        /// duplicates across names are kept.
        /// </summary>
        private async Task<PutItemCategory[]> GetTvShowPutItemCategories(MediaScrappedHistory mediaScrappedHistory, Repository repository, ITVShow newSerie, Guid itemId)
        {
            var categoryNames = await this._settingScrap.TVShowCategopryScraper.GetCategories(newSerie.Id, newSerie.Language, ItemType.TVShow, newSerie.ScraperName);
            if (categoryNames != null)
            {
                mediaScrappedHistory.AddLog(string.Format("{0} catégorie(s) trouvée(s)", categoryNames.Count()));
            }

            List<PutItemCategory> categories = new List<PutItemCategory>();
            if (categoryNames != null)
            {
                foreach (string scraperGenreRef in categoryNames)
                {
                    foreach (Guid category in repository.CategoryRepository.MatchByScraperRef(scraperGenreRef))
                    {
                        PutItemCategory renvetecItemCategory = FillItemCategory(itemId, category);
                        categories.Add(renvetecItemCategory);
                    }
                }
            }
            return categories.ToArray();
        }

        /// <summary>
        /// Episode path. It first finds or creates the show through a separate TVShow history whose
        /// ids and logs are merged back. It then switches the episode's Id to the show's
        /// ZMediaDbId, gets the episode list, and for each episode finds or creates the season and
        /// posts the episode with links to season and show. A file can hold several episodes; each
        /// is posted as its own item sharing this file's hash and path.
        /// </summary>
        private async Task<ScanAnalyseResult> ScanAnalyseSaveTvEpisode(Repository repository, MediaScrappedHistory mediaScrappedHistory)
        {
            ScanAnalyseResult scanAnalyseResult = new ScanAnalyseResult();

            var tvShowId = mediaScrappedHistory.MediaToScrap.Id; //on recupere les id trouvé dans le MID_MOVIE du fichier
            var mediaSrappedHistoryTvShow = new MediaScrappedHistory();
            // The show history gets the episode's title, year, paths and hash but no technical
            // info, and type TVShow, so its Init treats the file as a show.
            mediaSrappedHistoryTvShow.MediaToScrap = new MediaToScrap(tvShowId, mediaScrappedHistory.MediaToScrap.Title, mediaScrappedHistory.MediaToScrap.Year, null, mediaScrappedHistory.MediaToScrap.DatabasePath, mediaScrappedHistory.MediaToScrap.ContextualPath, ItemType.TVShow, mediaScrappedHistory.MediaToScrap.Hash, mediaScrappedHistory.MediaToScrap.Size, _titleCleaner, null );
            mediaSrappedHistoryTvShow.MediaToScrap.Init();
            var showTv = await this.ScanAnalyseSaveTvShow( mediaSrappedHistoryTvShow, repository);

            // Merged before the null check, so ids touched while looking up the show are reported
            // even when the episode scrap stops here.
            mediaScrappedHistory.ItemAdded.AddRange(mediaSrappedHistoryTvShow.ItemAdded);
            mediaScrappedHistory.ItemDeleted.AddRange(mediaSrappedHistoryTvShow.ItemDeleted);
            mediaScrappedHistory.AddLog("Logs de la série : ");
            mediaScrappedHistory.HistoryLogs.AddRange(mediaSrappedHistoryTvShow.HistoryLogs);

            if (showTv == null)
            {
                return null;
            }

            var ids = ScraperIdsController.Instance.GetIdsByItemId(repository, showTv.Id);

            if (ids == null || ids.ZMediaDbId == 0)
            {
                mediaScrappedHistory.AddLog(string.Format("Pas de scaper trouvé pour l'id={0}", showTv?.Id));
                return null;
            }
            
            mediaScrappedHistory.MediaToScrap.Id = ids.ZMediaDbId.ToString();
            mediaScrappedHistory.ScraperName = ScraperName.Renvetec;

            // A null or empty list is not a failure: the result comes back with EpisodeExists
            // false and no ItemEdited, which ScanAllMedias records as an error.
            ITvEpisode[] lotOfEpisodesMayBe = await this.GetEpisodes(mediaScrappedHistory);
            if (lotOfEpisodesMayBe == null || !lotOfEpisodesMayBe.Any())
            {
                scanAnalyseResult.EpisodeExists = false;
                return scanAnalyseResult;
            }

            var seasonAndEpisodeList = new List<String>();
            foreach (var episode in lotOfEpisodesMayBe)
            {
                if (episode != null)
                {
                    // Builds "season x episode" tokens, for example a double episode gives "1x2
                    // 1x3" once joined below; the string is passed to the rename as its episodes
                    // text.
                    seasonAndEpisodeList.Add(episode.Season + "x" + episode.Episode);
                }
            }

            if (!seasonAndEpisodeList.Any())
            {
                scanAnalyseResult.EpisodeExists = false;
                return scanAnalyseResult;
            }
            
            string seasonAndEpisodes = string.Join (" ", seasonAndEpisodeList.ToArray());

            if (scanAnalyseResult.EpisodeExists)
            {
                await this.RenameFileIfNeeded(repository, mediaScrappedHistory, showTv.Title, seasonAndEpisodes);
            }

            foreach (var tvshowEpisode in lotOfEpisodesMayBe)
            {
                mediaScrappedHistory.AddLog(string.Format("Ajout d'un épisode : title={0} id={1}", tvshowEpisode?.Title, tvshowEpisode?.TvShowId));
                var tvEpisode = tvshowEpisode as TVEpisode;
                // A lone entry that is not a TVEpisode marks the file as having no episode; with
                // several entries, non-TVEpisode ones are only skipped.
                if (tvEpisode == null && lotOfEpisodesMayBe.Count() <= 1)
                {
                    scanAnalyseResult.EpisodeExists = false;
                }

              

                if (tvEpisode != null)
                {
                    if (tvEpisode.Title == null)
                    {
                        tvEpisode.Title = mediaScrappedHistory.MediaToScrap.Title;
                    }

                    var tvEpisodeHelper = new Fill.FillTVShowEpisodeHelper(_userPath);
                    // One Guid is shared by the episode item, its video and both links below,
                    // tying them to the same record.
                    Guid uniqueGuid = Guid.NewGuid();
                    PutScraper putScraper;
                    var newItem = tvEpisodeHelper.FillItemTvShowEpisodeItem(uniqueGuid, mediaScrappedHistory, tvEpisode, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, ScraperName.Renvetec, out putScraper);
                    var newVideo = tvEpisodeHelper.FillTvEpisode(uniqueGuid, mediaScrappedHistory, tvEpisode, newItem);

                    ////Mutualiser les infos de series aussi
                    mediaScrappedHistory.InformationToMutualize.Add(
                        new MutualisationInformation(null, newVideo.Hash, ItemType.TVShowEpisode, newVideo.TechnicalInfo, ScraperName.Renvetec, tvEpisode.TvShowId )
                        );
                    await this.ProcessWithTechnicalInfo(newVideo);

                    // Used only as the title of a newly created season, for example "MyShow season
                    // 2".
                    var seasonTitle = showTv.Title + " season " + tvEpisode?.Season;

                    //Recherche d'une saison si pas de saison en base on en créé un (pour des liens bien créé)
                    var newSaison = repository.ItemRepository.GetSeasonFromTvShow(showTv.Id, System.Convert.ToInt16(tvEpisode.Season));
                    var newSaisonPutItem = new PutItem();
                    if(newSaison == null)
                    {
                        mediaScrappedHistory.AddLog(string.Format("Création de la saison saison={0}", tvEpisode?.Episode));
                        var newSaisonGuid = Guid.NewGuid();
                        newSaisonPutItem = tvEpisodeHelper.FillItemSaison(newSaisonGuid, DateTime.UtcNow.Ticks, ItemType.TVShowSeason, DateTime.UtcNow.Ticks, seasonTitle);

                        //On vérifie dans le cas d'autres saisons déjà existante avec une image pour éviter les requtetes sur les saison suivantes
                        if (showTv.BackgroundHash != null)
                        {
                            newSaisonPutItem.Background = showTv.BackgroundHash;
                        }
                        else
                        {
                            var tvShowItem = repository.ItemRepository.GetItem(showTv.Id);
                            newSaisonPutItem.Background = tvShowItem.BackgroundHash;
                        }
                        newSaisonPutItem.Poster = await this.FolderPicture(newSaisonPutItem.Id, this._settingScrap.TvShowPictureScraper, ItemType.TVShowSeason, tvEpisode.TvShowId, ScraperName.Renvetec, mediaScrappedHistory.MediaToScrap.ContextualPath, null, int.Parse(tvEpisode.Season));

                        newSaisonPutItem.SoundtrackId = showTv.PersonalSoundtrackId;
                        newSaisonPutItem.DefaultSoundtrackId = showTv.DefaultSoundtrackId;

                        mediaScrappedHistory.AddLog(string.Format("Image de la saison : Background={0} Poster={1}", newSaisonPutItem?.Background, newSaisonPutItem?.Poster));
                        mediaScrappedHistory.AddLog(string.Format("Soundtrack saison : Soundtrack={0} Default={1}", newSaisonPutItem?.SoundtrackId, newSaisonPutItem?.DefaultSoundtrackId));

                        // The season link's position is the season number text, which orders
                        // seasons under the show.
                        var newSaisonLink = FillLinkHelper.FillLink(showTv.Id, newSaisonPutItem.Id, tvEpisode.Season, LinkType.TVShowToSeason);

                        newSaisonPutItem.ItemLink = new[] { newSaisonLink };
                        await _thumbnailPictureHelper.GeneratePictureTheme(null, newSaisonPutItem.Poster, _usedTheme, ItemType.TVShowSeason);

                        var newPutItemRequestSeason = new PutItemRequest()
                        {
                            ApiKey = ApiKeys.LocalServer,
                            AuthKey = _userPath.UserId,
                            PutItem = newSaisonPutItem,
                            Collection = _userPath.Collection,
                            DateTime = string.Format("{0:d19}", newSaisonPutItem.Creation),
                        };

                        await _renvetecService.Any(newPutItemRequestSeason);

                        // The new season's id is added even though the put result is not checked,
                        // so it appears in the edited ids.
                        mediaScrappedHistory.ItemAdded.Add(newPutItemRequestSeason.PutItem.Id);

                        mediaScrappedHistory.AddLog("Saison créée");
                    }
                    else
                    {
                        mediaScrappedHistory.AddLog(string.Format("Saison déja existante : saison={0}", tvEpisode?.Season));
                        // Only the id and background of the existing season are needed: the id for
                        // the season-to-episode link and the background for the episode.
                        newSaisonPutItem.Id = newSaison.Id;
                        if (newSaison.BackgroundHash != null)
                        {
                            newSaisonPutItem.Background = newSaison.BackgroundHash;
                        }
                        else
                        {
                            var tvShowItem = repository.ItemRepository.GetItem(showTv.Id);
                            newSaisonPutItem.Background = tvShowItem.BackgroundHash;
                        }
                        mediaScrappedHistory.AddLog(string.Format("Image de la saison : Background={0}", newSaisonPutItem?.Background));
                    }
                    //fin saison //

                    var seasonToEpisodeLink = FillLinkHelper.FillLink(newSaisonPutItem.Id, uniqueGuid, tvEpisode.Episode, LinkType.SeasonToEpisode);
                    int.TryParse(tvEpisode.Season, out int seasonConvertered);
                    // Makes one ordering across the whole show: season 2 with a link position of 5
                    // gives 2005. If Season does not parse, seasonConvertered stays 0 and only the
                    // position remains.
                    int globalSeasonEpisodePosition = (seasonConvertered * 1000) + seasonToEpisodeLink.Position;
                    var tvShowToEpisodeLink = FillLinkHelper.FillLink(showTv.Id, uniqueGuid, globalSeasonEpisodePosition.ToString(), LinkType.TVShowToEpisode);

                    // For example, season 2 episode 5 gives the position text 2x5.
                    newItem.Position = String.Format("{0}x{1}",tvEpisode.Season, tvEpisode.Episode );

                    if (newSaisonPutItem.Background != null)
                    {
                        newItem.Background = newSaisonPutItem.Background;
                    }
                    else
                    {
                        var tvShowItem = repository.ItemRepository.GetItem(showTv.Id);
                        newItem.Background = tvShowItem.BackgroundHash;
                    }

                    //Poster de l'episode
                    newItem.Poster = await this.GetPosterPicture(tvEpisode.Picture);

                    newItem.SoundtrackId = showTv.PersonalSoundtrackId;
                    newItem.DefaultSoundtrackId = showTv.DefaultSoundtrackId;

                    mediaScrappedHistory.AddLog(string.Format("Images episodes Background={0} Poster={1}", newItem?.Background, newItem?.Poster));
                    mediaScrappedHistory.AddLog(string.Format("Soundtrack episode Soundtrack={0} Default={1}", showTv?.PersonalSoundtrackId, newItem?.DefaultSoundtrackId));
                    await _thumbnailPictureHelper.GeneratePictureTheme(null, newItem.Poster, _usedTheme, ItemType.TVShowEpisode);

                    newItem.ItemLink = new[] { seasonToEpisodeLink, tvShowToEpisodeLink };

                    var newPutItemEpisodeRequest = new PutItemRequest()
                    {
                        ApiKey = ApiKeys.LocalServer,
                        AuthKey = _userPath.UserId,
                        PutItem = newItem,
                        PutVideo = newVideo,
                        Collection = _userPath.Collection,
                        DateTime = string.Format("{0:d19}", newItem.Creation),
                    };

                    var newMediaResult = await _renvetecService.Any(newPutItemEpisodeRequest);

                    if (newMediaResult.ErrorCode == ErrorCode.Success && newMediaResult.NewItemsId != null)
                    {
                        var itemsEdited = new List<Guid>();
                        mediaScrappedHistory.ItemAdded.AddRange(newMediaResult.NewItemsId);
                        itemsEdited.AddRange(mediaScrappedHistory.ItemAdded);
                        itemsEdited.AddRange(mediaScrappedHistory.ItemDeleted);
                        // Rebuilt after each successful episode from the cumulative lists, so
                        // after the loop it holds every id added so far plus the deleted ones.
                        scanAnalyseResult.ItemEdited = itemsEdited.Distinct().ToArray();
                    }


                    mediaScrappedHistory.AddLog(string.Format("Episode ajouté : {0} pour le fichier {1}", newPutItemEpisodeRequest.PutItem?.Title, newPutItemEpisodeRequest.PutVideo?.Path));
                }
            }

            return scanAnalyseResult;
        }

        /// <summary>
        /// On auto scans, a mutualised episode list for the file hash replaces the numbers parsed
        /// from the file name before the scrap runs. If any returned episode carries an Error, the
        /// whole result becomes null and only the first error is logged. A null result from the
        /// scrap action is passed through.
        /// </summary>
        private async Task<ITvEpisode[]> GetEpisodes(MediaScrappedHistory mediaScrappedHistory)
        {
            var scrap = new ActionScrapTVShowEpisode(mediaScrappedHistory, _settingScrap.TvShowScraper, this);

            if (mediaScrappedHistory.IsScanAuto)
            {
                var hashEpisodes = await this.MutualisationManager.HashToSeasonEpisodeRepository.GetListEpisodeFromHash(mediaScrappedHistory.MediaToScrap.Hash);

                if (hashEpisodes != null && !string.IsNullOrEmpty(hashEpisodes.ListEpisodes))
                {
                    // ParseNumbers may return null, which also overwrites the previous numbers;
                    // the log line is written only when parsing produced something.
                    mediaScrappedHistory.MediaToScrap.SeasonEpisodeNumbers = SeasonEpisodeNumber.ParseNumbers(hashEpisodes.ListEpisodes);
                    if (mediaScrappedHistory.MediaToScrap.SeasonEpisodeNumbers != null)
                    {
                        mediaScrappedHistory.AddLog(string.Format("Episodes trouvés avec la mutualisation : {0}", hashEpisodes.ListEpisodes));
                    }
                }
                else
                {
                    mediaScrappedHistory.AddLog("Pas d'information mutualisé concernant les épisodes");
                }
            }

            ITvEpisode[] episodes = await scrap.Execute(mediaScrappedHistory.MediaToScrap.SeasonEpisodeNumbers);
            if (episodes != null)
            {
              

                if (episodes.Where(ep => ep.Error != null).Any())
                {
                    var episode = episodes.Where(ep => ep.Error != null).First();
                    mediaScrappedHistory.AddLog("épisode incorrect toruvé");
                    mediaScrappedHistory.AddLog(string.Format("{0}", episode.Error));
                    return null;
                }
                else
                {
                    var realepisodes = episodes.Where(ep => ep.Error == null).ToList();
                    mediaScrappedHistory.AddLog(string.Format("{0} épisode(s) trouvé(s)", realepisodes.Count));

                    return realepisodes.ToArray();
                }
            }

            return episodes;
        }

        /// <summary>
        /// Replaces the video's technical info in place with the result of the hash-based merge
        /// below.
        /// </summary>
        private async Task ProcessWithTechnicalInfo(PutVideo putVideo)
        {
            putVideo.TechnicalInfo = await this.ProcessWithTechnicalInfo(putVideo.Hash, putVideo.TechnicalInfo);
            
        }

        /// <summary>
        /// Uses the mutualised best technical info for the hash as the base and merges the local
        /// info into it, then returns that object. For a blank hash or the fixed string compared
        /// here, for a missing result, or when any exception is thrown and swallowed, the local
        /// info is returned unchanged.
        /// </summary>
        private async Task<TechnicalInfo> ProcessWithTechnicalInfo( string hash, TechnicalInfo technicalInfo)
        {
            if (string.IsNullOrWhiteSpace(hash) || hash == "0000000000000000")
            {
                return technicalInfo;
            }

            try
            {
                BestTechnicalInfoResult info = await MutualisationManager.HashToTechnicalInfoRepository.GetTheBestTechnicalInfo(hash);

                if (info == null || info.TechnicalInfo == null)
                {
                    return technicalInfo;
                }

                info.TechnicalInfo.MergeTechnicalInformation(technicalInfo);
                technicalInfo = info.TechnicalInfo;
            }
            catch 
            {
            }

            return technicalInfo;
        }

        /// <summary>
        /// Resolves a poster hash for a show, movie or season. If a picture already exists in the
        /// pictures folders it returns null. Otherwise it uses a local picture next to the path if
        /// one is found. Failing that, it pools results from every scraper in order and downloads
        /// the best poster for the culture. Returns null when nothing is chosen. season is set only
        /// for season posters.
        /// </summary>
        private async Task<string> FolderPicture(Guid itemId, Renvetec.Common.Scrap.Scraper.Pictures.IScraperPictures<Renvetec.Common.Core.Group>[] scrapers, ItemType type, string scraperId, ScraperName scraperName, string path, string title = null, int? season = null)
        {
            var group = new Group
            {
                ItemId = itemId,
                Type = type,
                Title = title,
                ScraperId = scraperId,
                ScraperName = scraperName.ToString(),
                Path = path,
                Season = season
            };

            var folderPictureContext = new FolderPictureContext(group, _userPath);

            //Ya deja un fichier dans pictures on peut s'arretet la
            if (folderPictureContext.ExistFromPicturesFolders())
            {
                return null;
            }

            var path2 = folderPictureContext.SearchLocalPicture();
            if (path2 != null)
            {
                var actionDownloadPicture = new ActionDownloadPicture(this._userPath);
                return await actionDownloadPicture.GetHashFromPath(path2);
            }

            var uriCollected = new List<IPictureResult>();
            foreach (var scraper in scrapers)
            {
                var pictureUriResult = await GetPicturesUri.Download(group, scraper, this.Culture);

                if (pictureUriResult != null && pictureUriResult.UriCollected != null)
                {
                    uriCollected.AddRange(pictureUriResult.UriCollected);
                }
            }

            // Selection happens once over the pooled results from all scrapers, not per scraper,
            // so a better picture from a later scraper can win.
            var bestPictureUri = folderPictureContext.SelectBest(uriCollected.ToArray(), this.Culture, PictureType.Poster);

            if (bestPictureUri != null)
            {
                var actionDownloadPicture = new ActionDownloadPicture(this._userPath);
                return await actionDownloadPicture.GetHashFromUrl(bestPictureUri.Uri);
            }

            return null;
        }

        /// <summary>
        /// Same lookup order as FolderPicture (existing picture, local file, then the best pooled
        /// scraper result) but selects a backdrop, with no title or season in the group.
        /// </summary>
        private async Task<string> BackdropPicture(Guid itemId, Renvetec.Common.Scrap.Scraper.Pictures.IScraperPictures<Renvetec.Common.Core.Group>[] scrapers, ItemType type, string scraperId, ScraperName scraperName, string path)
        {
            var group = new Group
            {
                ItemId = itemId,
                Type = type,
                ScraperId = scraperId,
                ScraperName = scraperName.ToString(),
                Path = path
            };

            var backdropPictureContext = new BackdropPictureContext(group, _userPath);

            //Ya deja un fichier dans pictures on peut s'arretet la
            if (backdropPictureContext.ExistFromPicturesFolders())
            {
                return null;
            }

            var path2 = backdropPictureContext.SearchLocalPicture();
            if (path2 != null)
            {
                var actionDownloadPicture = new ActionDownloadPicture(this._userPath);
                return await actionDownloadPicture.GetHashFromPath(path2);
            }
                

            var uriCollected = new List<IPictureResult>();
            foreach (var scraper in scrapers)
            {
                var pictureUriResult = await GetPicturesUri.Download(group, scraper, this.Culture);

                if (pictureUriResult != null && pictureUriResult.UriCollected != null)
                {
                    uriCollected.AddRange(pictureUriResult.UriCollected);
                }
            }

            var bestPictureUri = backdropPictureContext.SelectBest(uriCollected.ToArray(), this.Culture, PictureType.Backdrop);

            if (bestPictureUri != null)
            {
                var actionDownloadPicture = new ActionDownloadPicture(this._userPath);
                return await actionDownloadPicture.GetHashFromUrl(bestPictureUri.Uri);
            }

            return null;
        }

        /// <summary>
        /// Downloads the picture at the given URL and returns its hash; a null URL gives null
        /// without any request.
        /// </summary>
        private async Task<string> GetPosterPicture(String uri)
        {

            if (uri != null)
            {
                var actionDownloadPicture = new ActionDownloadPicture(this._userPath);
                return await actionDownloadPicture.GetHashFromUrl(uri);
            }

            return null;
        }

        /// <summary>
        /// Accepts a full date, or else a whole-number year strictly between 1800 and 2500, mapped
        /// to 1 January of that year. For example, text that TryParse rejects but reads as 1999
        /// gives 1999-01-01, while 1800 or anything non-numeric gives null.
        /// </summary>
        internal static DateTime? GetAiredDateTime(string year)
        {
            DateTime aired;
            if (!DateTime.TryParse(year, out aired))
            {
                int yearInt;
                if (int.TryParse(year, out yearInt) && yearInt > 1800 && yearInt < 2500)
                {
                    aired = new DateTime(yearInt, 1, 1);
                }
                else
                {
                    return null;
                }
            }

            return aired;
        }

        /// <summary>
        /// Scales a 0–10 rating to 0–100 and truncates toward zero: 7.5 gives 75, and 7.56 gives
        /// 75.6, which becomes 75.
        /// </summary>
        internal static int Rating10To100(decimal rating)
        {
            rating = rating * 10;
            return (int)rating;
        }

        /// <summary>
        /// Creates or finds a show from a known scraper id and title without any file: no paths,
        /// hash or technical info, and size 0. Returns the id of the item ScanAnalyseSaveTvShow
        /// returns.
        /// </summary>
        public async Task<Guid> CreateTvShow(Renvetec.DataAccessLayer.Repositories.Repository repository, string idScraper, string title)
        {
            MediaScrappedHistory mediaScrappedHistory = new MediaScrappedHistory();
            mediaScrappedHistory.MediaToScrap = new MediaToScrap(idScraper, title, null, null, null, null, ItemType.TVShow, null, 0, _titleCleaner, null);
            var item = await ScanAnalyseSaveTvShow(mediaScrappedHistory, repository);

            return item.Id;
        }

        private PutItemCategory FillItemCategory(Guid itemId, Guid categoryId)
        {
            return new PutItemCategory
            {
                Id = Guid.NewGuid(),
                ItemId = itemId,
                CategoryId = categoryId
            };
        }

        /// <summary>
        /// Requires PutItem.ItemScraper to be set. The API scraper name is converted to the models
        /// enum by name, and the stored scraper ids are looked up for that id and type. If either
        /// the conversion or the lookup fails, the request is left without soundtracks. Otherwise
        /// both the personal and the default soundtrack ids are set from the soundtrack manager of
        /// this user and collection.
        /// </summary>
        private async Task AddSoundtrackToItem(MediaScrappedHistory mediaScrappedHistory, PutItemRequest newPutItemRequest)
        {
            ScraperName tempScraperName;
            if (!Enum.TryParse(newPutItemRequest.PutItem.ItemScraper.ScraperName.ToString(), out tempScraperName))
            {
                return;
            }
            var scraperIds = ScraperIdsController.Instance.GetScraperIds(newPutItemRequest.PutItem.ItemScraper.ScraperId, newPutItemRequest.PutItem.Type, tempScraperName);

            if (scraperIds == null)
            {
                return;
            }

            var soundtrackManager = SoundtrackManagerFactory.Create(this._userPath.UserId, this._userPath.Collection);
            newPutItemRequest.PutItem.SoundtrackId = SoundtrackHelper.GetPersonnalSoundtrackId(soundtrackManager, _userPath.UserId, newPutItemRequest.PutItem.Type, scraperIds);
            newPutItemRequest.PutItem.DefaultSoundtrackId = SoundtrackHelper.GetDefaultSoundtrackId(soundtrackManager, newPutItemRequest.PutItem.Type, scraperIds);
            mediaScrappedHistory.AddLog(string.Format("Piste récupérées : soundtrack={0} default={1}", newPutItemRequest.PutItem.SoundtrackId, newPutItemRequest.PutItem.DefaultSoundtrackId));
        }

        /// <summary>
        /// Queues new files for this user and collection. On a local server it starts the
        /// background loop and returns at once. In the cloud it only creates or updates the "SCAS"
        /// task under the "scan-lock" lease, setting MaxValue to the expected total, and blocks for
        /// up to 15 seconds waiting for that callback; after the timeout it returns whether or not
        /// the callback ran.
        /// </summary>
        public void Enqueue(int previewTotalMedias, params NewMedia[] newfiles)
        {
            var scanManager = ServiceLocator.Current.GetInstance<IScanManager>();
            scanManager.Enqueue(_userPath.UserId, _userPath.Collection, newfiles);

            if (RenvetecController.ServerRuntimeType != ServerRuntimeType.Cloud)
            {
                LocalServerScanLoopAsync(scanManager, previewTotalMedias);
            } else
            {
                var sqlCacheRepository = ServiceLocator.Current.GetInstance<ISqlCacheRepository>();
                sqlCacheRepository.Init(_userPath.UserId, _userPath.Collection);
                // Signalled from inside the lease callback, so WaitOne returns as soon as the task
                // exists, or after 15000 ms.
                AutoResetEvent waitTaskCreated = new AutoResetEvent(false);
                sqlCacheRepository.DoWithLease(() =>
                {
                    var item = ServiceLocator.Current.GetInstance<ITaskManager>().GetOrCreate("SCAS", _userPath.UserId, _userPath.Collection);
                    item.MaxValue = previewTotalMedias;
                    item.Update();
                    waitTaskCreated.Set();
                }, "scan-lock");
                waitTaskCreated.WaitOne(15000);
            }
        }

        /// <summary>
        /// Runs on a pool thread without being awaited. Under the "scan-lock" lease it drains the
        /// queue batch by batch, calling ScanAllMedias synchronously and removing each batch only
        /// after it was processed. The loop ends when GetNewMedias returns null or an empty array,
        /// and the task item is disposed when the lease callback ends.
        /// </summary>
        private void LocalServerScanLoopAsync(IScanManager scanManager, int previewTotalMedias)
        {
            Task.Run(() =>
            {
                var sqlCacheRepository = ServiceLocator.Current.GetInstance<ISqlCacheRepository>();
                sqlCacheRepository.Init(_userPath.UserId, _userPath.Collection);
                sqlCacheRepository.DoWithLease(() =>
                {
                    using (var item = ServiceLocator.Current.GetInstance<ITaskManager>().GetOrCreate("SCAS", _userPath.UserId, _userPath.Collection))
                    {
                        item.MaxValue = previewTotalMedias;
                        item.Update();
                        NewMedia[] media;
                        while ((media = scanManager.GetNewMedias(_userPath.UserId, _userPath.Collection)) != null && media.Length != 0)
                        {
                            // roleName is null here, so the task's Worker is set to null for local
                            // scans.
                            ScanAllMedias(null, item, media).Wait();
                            // Removing after the scan means a batch that was interrupted, for
                            // example by HasToStop, is still removed from the queue.
                            scanManager.Remove(_userPath.UserId, _userPath.Collection, media);
                        }
                    }
                }, "scan-lock");
            });
        }
    }
}
