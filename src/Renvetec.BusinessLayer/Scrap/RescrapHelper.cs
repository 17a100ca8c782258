/*
 * Re-runs identification ("scrap") of videos already stored in a user's collection and reports
 * which menu buttons the client must refresh. Each public entry point builds UserPaths from the
 * request's auth key and collection, opens its own Repository, and disposes it before returning.
 * The video flows first clear the path's pending scrap error. They then copy the stored hash and
 * technical info from the existing video and call SCAS.ManualScrap. If nothing was identified, the
 * error is re-recorded by folder type; otherwise the old video's id is merged into the edited ids.
 * RescrapTvShow creates a replacement show and disables the old one, then rescraps its episodes in
 * an unawaited task that deletes the old show at the end. RescrapToEmpty deletes the items at a
 * path and puts a fresh Unknown item through IRenvetecService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using ServiceStack.Logging;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.Analyse;
using Renvetec.BusinessLayer.PathHelpers;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.Common;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using Renvetec.Models.Common;
using FolderType = Renvetec.Models.Common.FolderType;
using LinkType = Renvetec.Models.Common.LinkType;

namespace Renvetec.BusinessLayer.Scrap
{
    /// <summary>
    /// Stateless static helper; calls share nothing but the database, reached through a Repository
    /// each method opens itself.
    /// </summary>
    public static class RescrapHelper
    {
        #region RescrapTvShowEpisodeFromMovie

        /// <summary>
        /// Returns FatalError unless the execute step yields a non-null scan; refresh buttons are
        /// then computed from the edited ids while the repository is still open.
        /// </summary>
        public static async Task<RescrapTvShowEpisodeFromMovieResult> RescrapTvShowEpisodeFromMovie(
            RescrapTvShowEpisodeFromMovieRequest rescrapTvShowRequest)
        {

            // Starts as FatalError so every early return reports failure without further
            // assignment.
            var rescrapTvShowResult = new RescrapTvShowEpisodeFromMovieResult {ErrorCode = ErrorCode.FatalError};
            var userPaths = new UserPaths(rescrapTvShowRequest.AuthKey, rescrapTvShowRequest.Collection);
            using (var repository = new Repository(userPaths))
            {
                var scan = await RescrapEpisodeFromMovieExecute(rescrapTvShowRequest, repository, userPaths);
                // null covers both a missing path and an exception caught inside the execute step.
                if (scan == null) return rescrapTvShowResult;
                rescrapTvShowResult.ButtonToRefresh = RefreshHelper.GetButtonRefreshActionsForMenus(repository,
                    scan.ItemEdited, rescrapTvShowRequest.CurrentActiveMenus);
            }
            rescrapTvShowResult.ErrorCode = ErrorCode.Success;
            return rescrapTvShowResult;
        }

        /// <summary>
        /// Scraps the file now at Path, taking the hash, technical info and prior item from the
        /// video stored at OldPath. Returns null on a missing path or on any logged exception,
        /// otherwise the ManualScrap result with ItemEdited widened by the merge helper.
        /// </summary>
        private static async Task<ScanAnalyseResult> RescrapEpisodeFromMovieExecute(
            RescrapTvShowEpisodeFromMovieRequest rescrapExecuteRequest, Repository repository,
            UserPaths userPaths)
        {
            try
            {
                // The scrap error stored under the old path is removed and committed before the
                // scrap runs.
                repository.MediaScasErrorRepository.DeleteMediaScasErrorByPath(rescrapExecuteRequest.OldPath);
                repository.SaveChanges();

                // Both paths are required; a null in either returns null, which the caller reports
                // as FatalError.
                if (rescrapExecuteRequest.Path == null || rescrapExecuteRequest.OldPath == null) return null;
                // string.Normalize defaults to Unicode form C, so composed and decomposed accented
                // characters compare equal to stored paths.
                rescrapExecuteRequest.Path = rescrapExecuteRequest.Path.Normalize();
                rescrapExecuteRequest.OldPath = rescrapExecuteRequest.OldPath.Normalize();

                Item itemBeforeRescrap = null;
                
                TechnicalInfo technical = null;
                // If no video exists at the old path, the hash stays as supplied and technical
                // stays null, so ManualScrap gets no prior media info.
                var oldvideo = repository.VideoRepository.GetVideoFromPath(rescrapExecuteRequest.OldPath);
                if (oldvideo != null)
                {
                    technical = GetTechnicalInfoFromVideo(oldvideo);
                    // A caller-supplied hash wins; only a blank or whitespace hash falls back to
                    // the stored one.
                    if (string.IsNullOrWhiteSpace(rescrapExecuteRequest.Hash)) rescrapExecuteRequest.Hash = oldvideo.Hash;
                    // The item is fetched with the video's id, as video and item share the same
                    // Guid.
                    itemBeforeRescrap = repository.ItemRepository.GetItem(oldvideo.Id);
                }
                // Only needed to resolve the folder when the scrap error has to be recreated.
                var pathHelper = ServiceLocator.Current.GetInstance<IPathHelper>();

                var scan = new SCAS(userPaths);
                // ManualScrap receives the caller's type, search item and size together with the
                // stored technical info.
                var scanAnalyseResult = await scan.ManualScrap(rescrapExecuteRequest.Path, rescrapExecuteRequest.Hash,
                    rescrapExecuteRequest.Type, rescrapExecuteRequest.Item, rescrapExecuteRequest.Size,
                    technical);

                // A null result, a null ItemEdited and an empty array are all treated as nothing
                // identified.
                if (scanAnalyseResult == null || scanAnalyseResult.ItemEdited == null ||
                    !scanAnalyseResult.ItemEdited.Any())
                {
                    // Re-records the error under the new path and commits it; the possibly
                    // non-null result is still returned, so the caller can report Success here.
                    RecreateMediaScasError(rescrapExecuteRequest.Path, rescrapExecuteRequest.Hash, repository,
                        pathHelper);
                    repository.SaveChanges();
                    return scanAnalyseResult;
                }

                // Example: ItemEdited {A} with old video B gives {A, B}; if the scrap reused B,
                // {B, B} collapses to {B}.
                scanAnalyseResult.ItemEdited = GetListNewItemAndSetCreateDateToOldValue(repository, itemBeforeRescrap, oldvideo, 
                    scanAnalyseResult.ItemEdited);

                return scanAnalyseResult;
            }
            catch (Exception e)
            {
                // The exception is logged with auth key and collection and swallowed; the method
                // then falls through to return null.
                LogFormater.LogMessage(LogType.Error, rescrapExecuteRequest.AuthKey.ToString(),
                    rescrapExecuteRequest.Collection, e, new List<string>
                    {
                        "Erreur RescrapTvShowEpisodeFromMovieRequest"
                    });
            }
            return null;
        }

        #endregion


        #region RescrapVideo

        /// <summary>
        /// Same shape as the episode variant but for a video scrapped at its own path; buttons are
        /// computed only when ItemEdited is non-null, otherwise Success comes back with no buttons.
        /// </summary>
        public static async Task<RescrapVideoResult> RescrapVideo(RescrapVideoRequest scrapExecuteRequest)
        {
            var scrapExecuteResult = new RescrapVideoResult {ErrorCode = ErrorCode.FatalError};
            var userPaths = new UserPaths(scrapExecuteRequest.AuthKey, scrapExecuteRequest.Collection);
            using (var repository = new Repository(userPaths))
            {
                var scan = await RescrapVideoExecute(scrapExecuteRequest, repository, userPaths);
                if (scan == null) return scrapExecuteResult;
                if (scan.ItemEdited != null)
                {
                    scrapExecuteResult.ButtonToRefresh = RefreshHelper.GetButtonRefreshActionsForMenus(repository,
                        scan.ItemEdited, scrapExecuteRequest.CurrentActiveMenus);
                }
            }
            // Also reached when the scrap found nothing but returned a non-null result, after the
            // error was re-recorded.
            scrapExecuteResult.ErrorCode = ErrorCode.Success;
            return scrapExecuteResult;
        }

        /// <summary>
        /// Same steps as RescrapEpisodeFromMovieExecute, except one Path serves both to find the
        /// old video and to scrap; a null Path raises inside the try and ends in the logged null
        /// return.
        /// </summary>
        private static async Task<ScanAnalyseResult> RescrapVideoExecute(
            RescrapVideoRequest scrapExecuteRequest, Repository repository, UserPaths userPaths)
        {
            try
            {
                repository.MediaScasErrorRepository.DeleteMediaScasErrorByPath(scrapExecuteRequest.Path);
                repository.SaveChanges();

                scrapExecuteRequest.Path = scrapExecuteRequest.Path.Normalize();
                Item itemBeforeRescrap = null;
                TechnicalInfo technical = null;
                var oldvideo = repository.VideoRepository.GetVideoFromPath(scrapExecuteRequest.Path);
                if (oldvideo != null)
                {
                    technical = GetTechnicalInfoFromVideo(oldvideo);
                    if (string.IsNullOrWhiteSpace(scrapExecuteRequest.Hash)) scrapExecuteRequest.Hash = oldvideo.Hash;
                    itemBeforeRescrap = repository.ItemRepository.GetItem(oldvideo.Id);
                }
                var pathHelper = ServiceLocator.Current.GetInstance<IPathHelper>();

                var scan = new SCAS(userPaths);

                var scanAnalyseResult = await scan.ManualScrap(scrapExecuteRequest.Path, scrapExecuteRequest.Hash,
                    scrapExecuteRequest.Type, scrapExecuteRequest.Item, scrapExecuteRequest.Size, technical);

                if (scanAnalyseResult == null || scanAnalyseResult.ItemEdited == null ||
                    !scanAnalyseResult.ItemEdited.Any())
                {
                    RecreateMediaScasError(scrapExecuteRequest.Path, scrapExecuteRequest.Hash, repository,
                        pathHelper);
                    repository.SaveChanges();
                    return scanAnalyseResult;
                }

                scanAnalyseResult.ItemEdited = GetListNewItemAndSetCreateDateToOldValue(repository, itemBeforeRescrap,
                    oldvideo, scanAnalyseResult.ItemEdited);
                return scanAnalyseResult;
            }
            catch (Exception e)
            {
                // Logged through the located ILog rather than LogFormater, so auth key and
                // collection are not in the entry.
                ServiceLocator.Current.GetInstance<ILog>().Error("Unexpected Error", e);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Copies the scrap's ids, adds the old video's id when that video exists with a path, and
        /// removes duplicates so each id is refreshed once.
        /// </summary>
        private static Guid[] GetListNewItemAndSetCreateDateToOldValue(Repository repository, Item olditem, Video video, Guid[] itemAdded)
        {
            var list = new List<Guid>(itemAdded);
            if (video != null && video.Path != null)
                list.Add(video.Id);
            return list.Distinct().ToArray();
        }

        /// <summary>
        /// Only Movie and TVShow folders produce an error entry, typed Movie and TVShowEpisode
        /// respectively; other folder types and paths outside any known folder add nothing. The
        /// caller commits.
        /// </summary>
        private static void RecreateMediaScasError(string databasePath, string hash, Repository repository,
            IPathHelper pathHelper)
        {
            var currentFolder = pathHelper.GetFolderFromDatabasePath(databasePath, repository);
            if (currentFolder == null) return;
            switch (currentFolder.Type)
            {
                case FolderType.Movie:
                    repository.MediaScasErrorRepository.AddMediaScasError(databasePath, Renvetec.Models.Common.ItemType.Movie, hash);
                    break;
                case FolderType.TVShow:
                    repository.MediaScasErrorRepository.AddMediaScasError(databasePath, Renvetec.Models.Common.ItemType.TVShowEpisode, hash);
                    break;
            }
        }

        #region RescrapTvShow

        /// <summary>
        /// Moves a TV show to another scraper id. When the show's scraper already has that id it
        /// succeeds at once. Otherwise it creates the new show and disables the old one, computes
        /// buttons for both, then starts episode rescrapping and returns before that finishes.
        /// </summary>
        public static async Task<RescrapTvShowResult> RescrapTvShow(RescrapTvShowRequest rescrapTvShowRequest)
        {
            var rescrapTvShowResult = new RescrapTvShowResult();
            var guidTempRefresh = new List<Guid>();
            var user = new UserPaths(rescrapTvShowRequest.AuthKey, rescrapTvShowRequest.Collection);

            using (var repository = new Repository(user))
            {
                var serieScraper = repository.ItemRepository.GetScraperByItemId(rescrapTvShowRequest.TvShowId);
                // Equal scraper id means nothing to do; a show with no scraper record always
                // proceeds.
                if(serieScraper != null && serieScraper.ScraperId == rescrapTvShowRequest.Id)
                {
                    rescrapTvShowResult.ErrorCode = ErrorCode.Success;
                    return rescrapTvShowResult;
                }

                var scas = new SCAS(user);
                // Both the new show's id and the old one are refreshed, so menus gain the new
                // entry and update the disabled one.
                guidTempRefresh.Add(await scas.CreateTvShow(repository, rescrapTvShowRequest.Id, rescrapTvShowRequest.Title));
                guidTempRefresh.Add(rescrapTvShowRequest.TvShowId);

                var serie = repository.ItemRepository.GetItem(rescrapTvShowRequest.TvShowId);
                // The old show is only disabled here; RescrapTvShowExecute later reads its episode
                // links and deletes it at the end.
                serie.IsDisabled = true;
                repository.Entities.SaveChanges();

                rescrapTvShowResult.ButtonToRefresh = RefreshHelper.GetButtonRefreshActionsForMenus(
                    repository, guidTempRefresh.ToArray(), rescrapTvShowRequest.CurrentActiveMenus);
            }

            // Not awaited; the task opens its own Repository because the one above has been
            // disposed by then.
            RunAsync(RescrapTvShowExecute(rescrapTvShowRequest, user, rescrapTvShowRequest.TvShowId));

            rescrapTvShowResult.ErrorCode = ErrorCode.Success;
            return rescrapTvShowResult;
        }


        /// <summary>
        /// The continuation runs only when the task faults, logging exceptions that leave the task.
        /// </summary>
        private static void RunAsync(Task task)
        {
            task.ContinueWith(t => ServiceLocator.Current.GetInstance<ILog>().Error("Unexpected Error", t.Exception),
                TaskContinuationOptions.OnlyOnFaulted);
        }



        /// <summary>
        /// For each episode linked to the old show, reruns ManualScrap as a TV episode with the new
        /// scraper id and title, reporting progress on a task item. A failure on one episode is
        /// logged and the loop continues; afterwards the old show is deleted and committed.
        /// </summary>
        private static async Task RescrapTvShowExecute(RescrapTvShowRequest rescrapTvShowRequest, UserPaths user,
            Guid serieId)
        {
            try
            {
                var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();
                var scas = new SCAS(user);
                using (var taskitem = taskManager.Create("Rescrap", user.UserId, user.Collection))
                {
                    using (var repo = new Repository(user))
                    {
                        var tvshowToEpisodes = repo.LinkRepository.GetLinksByParent(serieId, LinkType.TVShowToEpisode);
                        var current = 0;
                        MediaScrappedHistory mediaScrappedHistory = null;
                        // Progress maximum is the link count; current is raised before any skip,
                        // so progress reaches the maximum even when episodes are skipped.
                        taskitem.MaxValue = tvshowToEpisodes.Length;
                        foreach (var tvshowToEpisode in tvshowToEpisodes)
                        {
                            try
                            {
                                current++;
                                taskitem.CurrentValue = current;
                                taskitem.Update();
                                // A fresh history per episode gathers ManualScrap's log lines,
                                // which are written out only when that episode fails.
                                mediaScrappedHistory = new MediaScrappedHistory();
                                // The logged index is zero-based: for the first link current is 1,
                                // so it logs 0 followed by that link's Position.
                                mediaScrappedHistory.AddLog("Scrap série, épisode " + (current - 1) + " : " + tvshowToEpisodes[current-1].Position);

                                // repos.Item
                                var episodeItem = repo.ItemRepository.GetItem(tvshowToEpisode.ChildId);
                                
                                // repos.Video
                                var episodeVideo = repo.VideoRepository.GetVideo(tvshowToEpisode.ChildId);

                                // Links whose child has no item or no video are skipped without
                                // logging.
                                if (episodeItem == null || episodeVideo == null) continue;
                                // The search entity carries the new scraper id and the episode's
                                // stored position as season and episode, so only the show it
                                // belongs to changes.
                                var seching = new SearchEntity();
                                seching.Id =  rescrapTvShowRequest.Id;
                                seching.Poster =  episodeItem.PosterHash;
                                seching.SeasonAndEpisode  = episodeItem.Position;
                                seching.Title = rescrapTvShowRequest.Title;
                                seching.Year = rescrapTvShowRequest.Year;

                                // recup technical info
                                taskitem.Info = episodeVideo.Path;
                                // Stored technical info is passed on, with the size argument fixed
                                // at 100.
                                TechnicalInfo technical = GetTechnicalInfoFromVideo(episodeVideo);
                                var scanAnalyseResult = await scas.ManualScrap(episodeVideo.Path,
                                        episodeVideo.Hash, Renvetec.Api.Common.ItemType.TVShowEpisode, seching, 100, technical,
                                        mediaScrappedHistory);
                                // A null result is logged with the episode's history and the
                                // episode is left as it was.
                                if (scanAnalyseResult == null)
                                {
                                    LogFormater.LogMessage(LogType.Error, repo.UserPaths.UserId.ToString(),
                                        repo.UserPaths.Collection, new Exception("Impossible de scraper episode"),
                                        mediaScrappedHistory.HistoryLogs);
                                    continue;
                                }
                            }
                            catch (Exception e)
                            {
                                LogFormater.LogMessage(LogType.Error, repo.UserPaths.UserId.ToString(),
                                    repo.UserPaths.Collection, e, mediaScrappedHistory.HistoryLogs);
                            }
                        }
                        // Runs once the loop ends, however many episodes failed.
                        repo.ItemRepository.Delete(serieId, true);
                        repo.Entities.SaveChanges();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors outside the per-episode try, such as task creation, link lookup or the
                // final delete, end the work here; if raised before the delete, the old show stays
                // disabled and undeleted.
                LogFormater.LogMessage(LogType.Error, rescrapTvShowRequest.AuthKey.ToString(),
                    rescrapTvShowRequest.Collection.ToString(), e, new List<string>
                    {
                        string.Format("Error de srap de série; SérieId={0}",serieId)
                    });
            }
        }
        #endregion

        #region RescrapToEmpty

        /// <summary>
        /// Detaches a file from what it was identified as: deletes the items of every video at the
        /// path, reanalyses the file, and puts a fresh Unknown item with the given title. Returns
        /// the service's error code, FatalError on exception or null service result, and null when
        /// the path is in no known folder.
        /// </summary>
        public static async Task<RescrapToEmptyResult> RescrapToEmpty(RescrapToEmptyRequest rescrapToEmptyRequest)
        {

            var rescrapToEmptyResult = new RescrapToEmptyResult();
            try
            {
                var userPaths = new UserPaths(rescrapToEmptyRequest.AuthKey, rescrapToEmptyRequest.Collection);

                using (var repository = new Repository(userPaths))
                {
                    // As in the other flows, the path's scrap error is removed and committed
                    // first.
                    repository.MediaScasErrorRepository.DeleteMediaScasErrorByPath(rescrapToEmptyRequest.Path);
                    repository.SaveChanges();

                    rescrapToEmptyRequest.Path = rescrapToEmptyRequest.Path.Normalize();
                    TechnicalInfo technical = null;
                    var oldvideo = repository.VideoRepository.GetVideoFromPath(rescrapToEmptyRequest.Path);
                    if (oldvideo != null)
                    {
                        // Stored technical info is only a fallback; a successful fresh analysis
                        // below replaces it.
                        technical = GetTechnicalInfoFromVideo(oldvideo);
                        if (string.IsNullOrWhiteSpace(rescrapToEmptyRequest.Hash)) rescrapToEmptyRequest.Hash = oldvideo.Hash;
                        var item = repository.ItemRepository.GetItem(oldvideo.Id);
                    }

                    var pathHelper = ServiceLocator.Current.GetInstance<IPathHelper>();
                    // Every video at the path is collected, and all of them are deleted below.
                    var oldVideos = repository.VideoRepository.GetVideosFromPath(rescrapToEmptyRequest.Path);

                    // si non présent en base, alors quitter
                    var folderFromPath = pathHelper.GetFolderFromDatabasePath(rescrapToEmptyRequest.Path, repository);
                    // A path outside every known folder returns null instead of a result object.
                    if (folderFromPath == null) return null;

                    using (var mountResult = pathHelper.GetContextualMediaPath(rescrapToEmptyRequest.Path, repository))
                    {
                        // When the file is not mounted, the path from GetFakePath is analysed
                        // instead; a null analysis keeps the stored info.
                        var path = mountResult.MountedPath ?? pathHelper.GetFakePath(rescrapToEmptyRequest.Path);
                        var culture = repository.SettingsRepository.GetCulture();
                        var addPath = await AnalyseHelper.GetInfo(path, rescrapToEmptyRequest.FileSize, culture);
                        if (addPath != null) technical = addPath;


                        foreach (var video in oldVideos)
                        {
                            repository.ItemRepository.Delete(video.Id, false);
                        }

                        // The deletions are committed before the put request runs.
                        repository.SaveChanges();

                        var putItemRequest = new PutItemRequest
                        {
                            ApiKey = rescrapToEmptyRequest.ApiKey,
                            AuthKey = rescrapToEmptyRequest.AuthKey,
                            Collection = rescrapToEmptyRequest.Collection
                        };
                        // Creation and Modification both hold the current UTC time in ticks; the
                        // video below takes the item's new Guid as its id, linking the two.
                        putItemRequest.PutItem = new PutItem
                        {
                            Modification = DateTime.UtcNow.Ticks,
                            Creation = DateTime.UtcNow.Ticks,
                            Id = Guid.NewGuid(),
                            Title = rescrapToEmptyRequest.Title,
                            Type = Renvetec.Api.Common.ItemType.Unknown
                        };
                        putItemRequest.PutVideo = new PutVideo
                        {
                            Id = putItemRequest.PutItem.Id,
                            Path = rescrapToEmptyRequest.Path,
                            Hash = rescrapToEmptyRequest.Hash,
                            TechnicalInfo = technical
                        };

                        // Sent through IRenvetecService.Any like an API put request rather than
                        // written through the repository.
                        var result = await ServiceLocator.Current.GetInstance<Common.IRenvetecService>().Any(putItemRequest);

                        if (result == null)
                        {
                            rescrapToEmptyResult.ErrorCode = ErrorCode.FatalError;
                            return rescrapToEmptyResult;
                        }

                        if (result.ErrorCode != ErrorCode.Success)
                        {
                            rescrapToEmptyResult.ErrorCode = result.ErrorCode;
                            return rescrapToEmptyResult;
                        }

                        // Buttons cover the new item ids plus the old video's id, without the
                        // deduplication the merge helper applies.
                        var guidButtonToReload = new List<Guid>(result.NewItemsId);
                        if (oldvideo != null && oldvideo.Path != null) guidButtonToReload.Add(oldvideo.Id);

                        rescrapToEmptyResult.ButtonToRefresh = RefreshHelper.GetButtonRefreshActionsForMenus(
                            repository, guidButtonToReload.ToArray(),
                            rescrapToEmptyRequest.CurrentActiveMenus);
                    }
                    return rescrapToEmptyResult;
                }
            }
            catch (Exception e)
            {
                LogFormater.LogMessage(LogType.Error, rescrapToEmptyRequest.AuthKey.ToString(), rescrapToEmptyRequest.Collection,
                e, new List<string>
                    {
                        "RescrapToEmptyRequest", "Path : " + rescrapToEmptyRequest.Path
                    });
            }

            // Reached only after a caught exception.
            rescrapToEmptyResult.ErrorCode = ErrorCode.FatalError;
            return rescrapToEmptyResult;
        }

        #endregion

        /// <summary>
        /// Copies the stored media properties of a video field by field into a TechnicalInfo handed
        /// to ManualScrap.
        /// </summary>
        private static TechnicalInfo GetTechnicalInfoFromVideo(Video video)
        {
            var technical = new TechnicalInfo
            {
                VideoAspectRatio = video.VideoAspectRatio,
                VideoCodec = video.VideoCodec,
                VideoFramerate = video.VideoFramerate,
                VideoDefinition = video.VideoDefinition,
                VideoColorDepth = video.VideoColorDepth,
                AudioChannels = video.AudioChannels,
                AudioCodec = video.AudioCodec,
                AudioFormatProfile = video.AudioFormatProfile,
                AudioLanguages = video.AudioLanguages,
                Subtitles = video.Subtitles,
                Runtime = video.Runtime,
                Container = video.Container
            };
            return technical;
        }
    }
}
