/*
 * Exposes ServiceStack request handlers for rescraping, trailers, media error records, an admin
 * console, migrating a collection from the cloud, CPU monitoring, codec settings, scraper ids,
 * YouTube searches and recurring tasks. Most handlers check the API key with ApiKeyHelper, hand
 * the request to a business helper, and turn any exception into ErrorCode.Unknown. A cloud
 * migration is a two-step flow: the StartCollectionFromCloudRequest handler prepares the
 * collection folder, refuses if a "MigrationCloud" task already exists, and then runs
 * StartCollection on the thread pool. StartCollection downloads the database and pictures and
 * reports progress through that task. RunAsync logs failures of tasks that are started and not
 * awaited.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Practices.ServiceLocation;
using ServiceStack;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.Cache;
using Renvetec.BusinessLayer.Collections;
using Renvetec.BusinessLayer.Models;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.RecurringTasks;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.Common;
using Renvetec.Framework;
using Renvetec.ScraperIdsManagement;

using Renvetec.Api.Common.Results;
using Renvetec.Api.Common.Requests;
using System.Collections.Generic;
using Renvetec.BusinessLayer.Pictures;
using Renvetec.BusinessLayer.RenvetecNAS;
using Renvetec.Common.Database;

namespace Renvetec.Api
{
    public partial class RenvetecService : ServiceStack.Service, IRenvetecService
    {

        /// <summary>
        /// Accepts LocalServer or Unity keys. On success the helper's own result object is
        /// returned, so the locally built result is only seen on rejection or error.
        /// </summary>
        public async System.Threading.Tasks.Task<RescrapTvShowResult> Any(RescrapTvShowRequest rescrapTvShowRequest)
        {
            var scrapExecuteResult = new RescrapTvShowResult();

            try
            {
                // A rejected key returns the specific code from CheckApiKey, not Unknown, so the
                // caller can tell a bad key from an internal failure.
                scrapExecuteResult.ErrorCode = ApiKeyHelper.CheckApiKey(rescrapTvShowRequest.ApiKey, ApiKeys.LocalServer, ApiKeys.Unity);

                if (!scrapExecuteResult.ErrorCode.Equals(ErrorCode.Success))
                    return scrapExecuteResult;

                return await RescrapHelper.RescrapTvShow(rescrapTvShowRequest);
            }
            catch (Exception ex)
            {
                // The logger is resolved from the service locator only when an error occurs.
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();

                log.Error("Unexpected Error", ex);


                // Every unexpected exception is reported to the caller as Unknown; the details go
                // only to the log.
                scrapExecuteResult.ErrorCode = ErrorCode.Unknown;
                return scrapExecuteResult;
            }
        }

        /// <summary>
        /// Same key check and error handling as the TV show rescrap, delegating to the
        /// episode-from-movie helper.
        /// </summary>
        public async System.Threading.Tasks.Task<RescrapTvShowEpisodeFromMovieResult> Any(RescrapTvShowEpisodeFromMovieRequest rescrapTvShowEpisodeFromMovieRequest)
        {
            var scrapExecuteResult = new RescrapTvShowEpisodeFromMovieResult();

            try
            {
                scrapExecuteResult.ErrorCode = ApiKeyHelper.CheckApiKey(rescrapTvShowEpisodeFromMovieRequest.ApiKey, ApiKeys.LocalServer, ApiKeys.Unity);

                if (!scrapExecuteResult.ErrorCode.Equals(ErrorCode.Success))
                    return scrapExecuteResult;

                return await RescrapHelper.RescrapTvShowEpisodeFromMovie(rescrapTvShowEpisodeFromMovieRequest);
            }
            catch (Exception ex)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();

                log.Error("Unexpected Error", ex);


                scrapExecuteResult.ErrorCode = ErrorCode.Unknown;
                return scrapExecuteResult;
            }
        }

        /// <summary>
        /// Same pattern as the other rescrap handlers, but failures are logged through LogFormater
        /// with request context instead of the plain logger.
        /// </summary>
        public async System.Threading.Tasks.Task<RescrapVideoResult> Any(RescrapVideoRequest scrapExecuteRequest)
        {
            var scrapExecuteResult = new RescrapVideoResult();

            try
            {
                scrapExecuteResult.ErrorCode = ApiKeyHelper.CheckApiKey(scrapExecuteRequest.ApiKey, ApiKeys.LocalServer, ApiKeys.Unity);

                if (!scrapExecuteResult.ErrorCode.Equals(ErrorCode.Success))
                    return scrapExecuteResult;

                return await RescrapHelper.RescrapVideo(scrapExecuteRequest);
            }
            catch (Exception ex)
            {
                // The log entry carries the auth key, collection and requested path, so the file
                // that failed can be traced from the log.
                LogFormater.LogMessage(LogType.Error, scrapExecuteRequest.AuthKey.ToString(), scrapExecuteRequest.Collection, ex, new List<string>() { "Erreur RescrapVideoRequest ", "path=" + scrapExecuteRequest.Path });
                scrapExecuteResult.ErrorCode = ErrorCode.Unknown;
                return scrapExecuteResult;
            }
        }

        #region Trailers
        public async System.Threading.Tasks.Task<TrailersResult> Any(TrailersRequest trailersRequest)
        {
            var trailerResult = new TrailersResult();

            // The key check sits outside the try here, so an exception thrown by CheckApiKey is
            // not converted to Unknown by this method.
            trailerResult.ErrorCode = ApiKeyHelper.CheckApiKey(trailersRequest.ApiKey, ApiKeys.LocalServer, ApiKeys.Unity);

            if (!trailerResult.ErrorCode.Equals(ErrorCode.Success))
                return trailerResult;

            try
            {
                // Only ButtonType.Movie takes the movie lookup; every other media type goes to the
                // TV lookup.
                if (trailersRequest.MediaType == ButtonType.Movie)
                {
                    return await TrailerBusiness.GetTrailerMovie(trailersRequest);
                }
                else
                {
                    return await TrailerBusiness.GetTrailerTV(trailersRequest);
                }
            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.Error, trailersRequest.AuthKey.ToString(), trailersRequest.Collection, ex, new List<string>() { "Erreur TrailersRequest ", "MediaId=" + trailersRequest.MediaId });
                trailerResult.ErrorCode = ErrorCode.Unknown;
                return trailerResult;
            }
        }
        #endregion

        #region Backup
        /// <summary>
        /// Stores the media errors reported by the client in the collection database, scoped by
        /// auth key and collection; no API key is checked.
        /// </summary>
        public ErrorCodeResult Any(SetScasErrorRequest setScasErrorRequest)
        {
            var resultarray = new ErrorCodeResult();
            try
            {
                var userPaths = new UserPaths(setScasErrorRequest.AuthKey, setScasErrorRequest.Collection);

                using (var repository = new Repository(userPaths))
                {
                    // A null Errors list makes foreach throw, which the catch below turns into
                    // Unknown; an empty list stores nothing but still updates the timestamp.
                    foreach (var singleError in setScasErrorRequest.Errors)
                    {
                        // Defaults to Movie, and only TVShowEpisode is mapped across, so any other
                        // API item type is stored as a movie error.
                        Renvetec.Models.Common.ItemType itemType = Renvetec.Models.Common.ItemType.Movie;
                        if (singleError.Type == Api.Common.ItemType.TVShowEpisode)
                            itemType = Renvetec.Models.Common.ItemType.TVShowEpisode;


                        repository.MediaScasErrorRepository.AddMediaScasError(singleError.Path, itemType, singleError.Hash);
                    }

                    // The timestamp is written in UTC ticks after all errors are added, and one
                    // SaveChanges call follows both.
                    repository.SettingsRepository.SetDictValue(DatabaseParameters.LastMediasScasErrorUpdate, DateTime.UtcNow.Ticks);
                    repository.SaveChanges();

                    // ErrorCode is never set on this path, so the caller gets the value
                    // ErrorCodeResult starts with.
                    return resultarray;
                }
            }
            catch (Exception exception)
            {
                LogFormater.LogMessage(LogType.Error, setScasErrorRequest.AuthKey.ToString(), setScasErrorRequest.Collection, exception, new List<string>() { "Erreur SetScasErrorRequest " });
                resultarray.ErrorCode = ErrorCode.Unknown;
                return resultarray;
            }

        }

        #region migration

        /// <summary>
        /// Admin-only console endpoint that returns plain text rather than a typed result. Both a
        /// rejected key and a crash produce the text "Unknown".
        /// </summary>
        public HttpResult Any(ConsoleRequest consoleRequest)
        {
            HttpResult reply = new HttpResult();
            reply.ContentType = "text";

            try
            {
                var errorCode = ApiKeyHelper.CheckApiKey(consoleRequest.ApiKey, ApiKeys.Admin);

                if (!errorCode.Equals(ErrorCode.Success))
                {
                    // The rejection is written as the body text, the same as the exception path,
                    // so the response body alone does not tell the two apart.
                    reply.Response = ErrorCode.Unknown.ToString();
                    return reply;
                }

                // A new handler is created for each request, and its HttpResult replaces the reply
                // built above.
                Api.Handlers.ConsoleRequestHandler consoleRequestHandler = new Api.Handlers.ConsoleRequestHandler();
                return consoleRequestHandler.Get(consoleRequest);
            }
            catch (Exception exception)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", exception);

                reply.Response = ErrorCode.Unknown.ToString();
                return reply;
            }
        }

        #endregion

        /// <summary>
        /// Background worker for a cloud migration. Progress runs on a 0–100 scale: 15 after the
        /// database download, 20 once the collection is registered, then 20 to 100 across the
        /// pictures. Only a thrown exception reaches the cleanup that deletes the collection
        /// folder, because every normal exit returns from inside the try.
        /// </summary>
        private void StartCollection(Guid authkey, CollectionInfo collection, ITaskManager taskManager)
        {
            try
            {
                // The task type "MigrationCloud" is what the request handler searches for to
                // reject a second migration. The using block disposes the task on every exit,
                // including the early return.
                using (var backupTask = taskManager.Create("MigrationCloud", authkey, collection.Collection))
                {
                    // Both values stay zero until the download call returns.
                    backupTask.MaxValue = 0;
                    backupTask.CurrentValue = 0;
                    backupTask.Info = collection.Alias;

                    RenvetecClient client = new RenvetecClient();
                    var downFromCloudResult = client.DownloadFromCloud(authkey, collection.Collection);

                    backupTask.MaxValue = 100;
                    backupTask.CurrentValue = 15;

                    // A failed download or missing bytes returns without writing anything. Because
                    // the return is inside the try, the folder and the placeholder files made by
                    // the request handler are left in place.
                    if (downFromCloudResult.ErrorCode != ErrorCode.Success || downFromCloudResult.CollectionBytes == null)
                        return;

                    var userPaths = new UserPaths(authkey, collection.Collection);
                    var collectionManager = ServiceLocator.Current.GetInstance<ICollectionManager>();

                    // The request handler normally creates this folder already; this covers the
                    // case where it is missing by now.
                    if (!Directory.Exists(userPaths.CollectionPath))
                        Directory.CreateDirectory(userPaths.CollectionPath);

                    // The collection is registered with the manager before its database file is
                    // written.
                    collectionManager.AddCollection(authkey, collection.Collection, collection.Alias);

                    backupTask.CurrentValue = 20;

                    // Overwrites the empty placeholder database that the request handler created.
                    File.WriteAllBytes(userPaths.DatabasePath, downFromCloudResult.CollectionBytes);

                    using (var repository = new Repository(userPaths))
                    {
                        float memory = 0;
                        // DateTime.MinValue gives no lower date bound, so all poster and
                        // background hashes are returned. ToList fixes Count for the progress
                        // step.
                        var hashes = repository.ItemRepository.GetAllPosterAndBackgroundHashes(DateTime.MinValue).ToList();

                        var webRequestHelper = ServiceLocator.Current.GetInstance<IWebRequestHelper>();

                        // Spreads the remaining 80 points evenly across the hashes; for example,
                        // 40 hashes give 2 points each. With zero hashes the float division yields
                        // infinity, but the loop body never runs.
                        float percentValue = 80f / hashes.Count;
                        foreach (var hash in hashes)
                        {
                            // The accumulator is advanced before the null check, so skipped null
                            // hashes still move the progress forward.
                            memory += percentValue;

                            if (hash == null)
                                continue;

                            // The int cast truncates the fraction. With 3 hashes, the first two
                            // steps give 20+26=46 and 20+53=73.
                            backupTask.CurrentValue = 20 + (int)memory;
                            // ajout de l'appui sur le cdn
                            var dataArray = webRequestHelper.GetData(BusinessLayer.Configuration.ConfigurationManager.Configuration.PictureCdnUrl + hash);
                            // A picture that could not be fetched is skipped; the migration
                            // continues without it.
                            if (dataArray == null)
                            {
                                continue;
                            }

                            // A picture manager is created for each hash and stores the downloaded
                            // bytes under the hash as the name.
                            var pictureManager = PictureManagerFactory.Create(authkey, collection.Collection);
                            pictureManager.WriteAllBytes(hash, dataArray);
                        }
                    }
                }

                // Returning here on success is what keeps the folder deletion below from running.
                return;
            }
            catch (Exception exception)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", exception);
            }

            // Reached only after an exception. It removes the whole collection folder, including
            // any database already written, and ignores any error raised while deleting.
            try
            {
                var userPaths = new UserPaths(authkey, collection.Collection);
                Directory.Delete(userPaths.CollectionPath, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Prepares the collection folder, then starts the migration without waiting for it and
        /// returns Success at once. The caller follows progress through the task manager. No API
        /// key is checked, and exceptions here become Unknown without being logged.
        /// </summary>
        public ErrorCodeResult Any(StartCollectionFromCloudRequest startCollectionFromCloudRequest)
        {
            var result = new ErrorCodeResult();

            try
            {
                var userPaths = new UserPaths(startCollectionFromCloudRequest.Authkey, startCollectionFromCloudRequest.Collection.Collection);
                // The alias file is written only when the folder is new; an existing folder keeps
                // its current alias file.
                if (!Directory.Exists(userPaths.CollectionPath))
                {
                    Directory.CreateDirectory(userPaths.CollectionPath);
                    File.WriteAllText(userPaths.AliasPath, startCollectionFromCloudRequest.Collection.Alias);
                }

                // Creates an empty placeholder database file, which StartCollection later
                // overwrites with the downloaded bytes.
                if (!File.Exists(userPaths.DatabasePath))
                    File.WriteAllText(userPaths.DatabasePath, "");


                var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();

                // Looks only at this auth key and collection. An existing MigrationCloud task
                // makes the request return CollectionBackupProcessing instead of starting a second
                // download.
                var backupTask = taskManager.GetTasks(startCollectionFromCloudRequest.Authkey, startCollectionFromCloudRequest.Collection.Collection).Where(a => a.Type == "MigrationCloud").FirstOrDefault();

                if (backupTask != null)
                {
                    result.ErrorCode = ErrorCode.CollectionBackupProcessing;
                    return result;
                }

                var collection = startCollectionFromCloudRequest.Collection;

                // The task is neither awaited nor passed to RunAsync. StartCollection catches and
                // logs its own exceptions.
                System.Threading.Tasks.Task.Run(() => StartCollection(startCollectionFromCloudRequest.Authkey, collection, taskManager));

                result.ErrorCode = ErrorCode.Success;

                return result;
            }
            catch (Exception)
            {
                result.ErrorCode = ErrorCode.Unknown;
                return result;
            }
        }

        /// <summary>
        /// Returns the raw database file of a collection together with a CollectionInfo that has
        /// only Collection set. A missing file gives ItemRequestedNotFound. No API key is checked.
        /// </summary>
        public DownloadCollectionFromCloudResult Any(
            DownloadCollectionFromCloudRequest downloadCollectionFromCloudRequest)
        {
            var result = new DownloadCollectionFromCloudResult();
            try
            {
                var userPaths = new UserPaths(downloadCollectionFromCloudRequest.AuthKey, downloadCollectionFromCloudRequest.Collection);

                // The repository is opened and GetFolders is read with its value discarded. The
                // file is read only after this using block has disposed the repository.
                using (var repository = new Repository(userPaths))
                {
                    repository.SettingsRepository.GetFolders();
                }

                if (File.Exists(userPaths.DatabasePath))
                {
                    result.CollectionBytes = File.ReadAllBytes(userPaths.DatabasePath);
                    result.CollectionInfo = new CollectionInfo();
                    result.CollectionInfo.Collection = userPaths.Collection;

                    result.ErrorCode = ErrorCode.Success;
                    return result;
                }

                result.ErrorCode = ErrorCode.ItemRequestedNotFound;
                return result;

            }
            catch (Exception)
            {
                result.ErrorCode = ErrorCode.Unknown;
                return result;
            }
        }
        /// <summary>
        /// Lists the collections the collection manager knows for the auth key; no API key is
        /// checked.
        /// </summary>
        public CollectionsFromCloudResult Any(CollectionsFromCloudRequest collectionsFromCloudRequest)
        {
            var result = new CollectionsFromCloudResult();

            try
            {
                var collectionManager = ServiceLocator.Current.GetInstance<ICollectionManager>();
                result.ArrayCollections = collectionManager.GetCollections(collectionsFromCloudRequest.AuthKey);
                result.ErrorCode = ErrorCode.Success;
                return result;
            }
            catch (Exception exception)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", exception);


                result.ErrorCode = ErrorCode.Unknown;
                return result;
            }
        }

        #endregion

        #region Monitoring

        /// <summary>
        /// Returns total CPU usage, measured across all processors over one second. The request
        /// thread is blocked for that second. Any counter error, such as a missing category, yields
        /// Unknown.
        /// </summary>
        public MonitoringResult Any(MonitoringRequest monitoringRequest)
        {
            var result = new MonitoringResult();

            result.ErrorCode = ApiKeyHelper.CheckApiKey(monitoringRequest.ApiKey, ApiKeys.Monitoring);
            if (!result.ErrorCode.Equals(ErrorCode.Success))
                return result;

            try
            {
                System.Diagnostics.PerformanceCounter cpuCounter = new System.Diagnostics.PerformanceCounter
                {
                    CategoryName = "Processor",
                    CounterName = "% Processor Time",
                    InstanceName = "_Total"
                };

                // A rate counter's first NextValue only sets the baseline and reads 0, so this
                // sample is discarded.
                var TotalCPU = cpuCounter.NextValue();

                // The one-second gap is the interval over which the second sample measures CPU
                // time.
                System.Threading.Thread.Sleep(1000);
                result.CPUPercent = cpuCounter.NextValue();

                return result;
            }
            catch (Exception)
            {
                result.ErrorCode = ErrorCode.Unknown;
                return result;
            }
        }

        #endregion

        #region Services

        /// <summary>
        /// Logs a task's failure without waiting for it. The continuation runs only when the task
        /// faults and logs its AggregateException; successful or cancelled tasks produce no log
        /// entry.
        /// </summary>
        private void RunAsync(System.Threading.Tasks.Task task)
        {
            task.ContinueWith(t =>
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", t.Exception);
            }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        #endregion

        #region CodecRipAudio
        /// <summary>
        /// Store Codec and RipAudio config
        /// </summary>
        public SetCodecRipAudioResult Any(SetCodecRipAudioRequest setCodecRipAudioRequest)
        {
            // Stores the codec and audio-rip settings through the NAS helper; Unity key only.
            var result = new SetCodecRipAudioResult();

            try
            {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(setCodecRipAudioRequest.ApiKey, ApiKeys.Unity);

                if (!result.ErrorCode.Equals(ErrorCode.Success))
                    return result;

                // The helper's result replaces the local one entirely, so its ErrorCode is what
                // the caller sees.
                result = RenvetecNASHelper.SetCodecRipAudioInRegistry(setCodecRipAudioRequest);

                return result;
            }
            catch (Exception exception)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", exception);

                result.ErrorCode = ErrorCode.Unknown;
                return result;
            }
        }

        /// <summary>
        /// Reads the stored codec and audio-rip settings; same key rule and error handling as the
        /// setter above.
        /// </summary>
        public CodecRipAudioResult Any(CodecRipAudioRequest codecRipAudioRequest)
        {
            var result = new CodecRipAudioResult();

            try
            {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(codecRipAudioRequest.ApiKey, ApiKeys.Unity);

                if (!result.ErrorCode.Equals(ErrorCode.Success))
                    return result;

                result = RenvetecNASHelper.GetCodecRipAudioInRegistry(codecRipAudioRequest);

                return result;
            }
            catch (Exception exception)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", exception);

                result.ErrorCode = ErrorCode.Unknown;
                return result;
            }
        }

        #endregion

        #region Station


        /// <summary>
        /// Returns the external scraper ids of an item. The result starts as Unknown, so the
        /// missing-ids path returns Unknown without further work. No API key is checked.
        /// </summary>
        public GetIdsFromItemIdResult Any(GetIdsFromItemIdRequest getIdsFromIdRequest)
        {
            var result = new GetIdsFromItemIdResult()
            {
                ErrorCode = ErrorCode.Unknown,
            };

            try
            {
                var userPaths = new UserPaths(getIdsFromIdRequest.AuthKey, getIdsFromIdRequest.Collection);

                using (var repository = new Repository(userPaths))
                {
                    // Episode and season ids are replaced by their show's id, so the ids returned
                    // are the show's ids; every other item type is looked up directly.
                    var itemId = getIdsFromIdRequest.ItemId;

                    // Recuperation d'un ID de type series pour récuperer l'id
                    if (getIdsFromIdRequest.ItemType == ItemType.TVShowEpisode)
                        itemId = repository.ItemRepository.GetTvShowIdFromEpisodeId(getIdsFromIdRequest.ItemId);
                    else if (getIdsFromIdRequest.ItemType == ItemType.TVShowSeason)
                        itemId = repository.ItemRepository.GetTvShowIdFromSeasonId(getIdsFromIdRequest.ItemId);

                    // A null result means no ids are stored for this item, and the request ends
                    // with Unknown.
                    IdsGenericItem idsGenericItem = ScraperIdsController.Instance.GetIdsByItemId(repository, itemId);

                    if (idsGenericItem == null)
                        return result;


                    result.ImdbId = idsGenericItem.ImdbId;
                    result.TheTvdbId = idsGenericItem.TheTvdbId;
                    result.TmdbId = idsGenericItem.TmdbId;
                    result.ZMediaDbId = (int?)idsGenericItem.ZMediaDbId;
                    result.ErrorCode = ErrorCode.Success;
                }

                return result;
            }
            catch (Exception exception)
            {
                // Logged with an empty collection name even though the request carries one.
                LogFormater.LogMessage(LogType.Error, getIdsFromIdRequest.AuthKey.ToString(), "", exception, new List<string>() { "GetIdsFromItemIdRequest" });
                result.ErrorCode = ErrorCode.Unknown;
                return result;
            }
        }

        #endregion

        #region Youtube
        /// <summary>
        /// Resolves the item's scraper ids locally, then asks the remote server to start a YouTube
        /// search keyed by the IMDb id. The status is copied only when the server answers with
        /// Success.
        /// </summary>
        public YoutubeStartSearchResult Any(YoutubeStartSearchRequest request)
        {
            var result = new YoutubeStartSearchResult()
            {
                ErrorCode = ErrorCode.Unknown,

            };

            try
            {
                var userPaths = new UserPaths(request.AuthKey, request.Collection);

                using (var repository = new Repository(userPaths))
                {
                    IdsGenericItem idsGenericItem = ScraperIdsController.Instance.GetIdsByItemId(repository, request.ItemId);

                    // Without stored ids there is no key to send, so the request ends with
                    // Unknown.
                    if (idsGenericItem == null)
                        return result;

                    var getRequest = new GetSavedYoutubeSearchRequest
                    {
                        ApiKey = request.ApiKey,
                        AuthKey = request.AuthKey,
                        Language = request.Language,
                        ScraperId = idsGenericItem.ImdbId
                    };

                    GetSavedYoutubeSearchResult serverResult = null;
                    RenvetecClient client = new RenvetecClient();
                    serverResult = client.YoutubeStartSearch(getRequest);


                    // A null server reply and a non-success reply both end as Unknown, and no
                    // status is copied in either case.
                    if (serverResult != null && serverResult.ErrorCode == ErrorCode.Success)
                    {
                        result.Status = serverResult.Status;
                        result.ErrorCode = ErrorCode.Success;
                    }

                    else
                    {
                        result.ErrorCode = ErrorCode.Unknown;
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                // Logged as a warning with no auth key or collection attached.
                LogFormater.LogMessage(LogType.Warning, null, null, ex, new List<string> { "Unable to /YoutubeStartSearch" });
                result.ErrorCode = ErrorCode.Unknown;
                return result;
            }
        }

        /// <summary>
        /// Sends the client's YouTube search status to the remote server, keyed by the item's IMDb
        /// id.
        /// </summary>
        public SaveYoutubeSearchResult Any(SaveYoutubeSearchRequest request)
        {
            var result = new SaveYoutubeSearchResult()
            {
                ErrorCode = ErrorCode.Unknown,
            };

            try
            {
                // An empty Status list returns Success without opening the database or contacting
                // the server. A null list makes Any throw ArgumentNullException, which the catch
                // turns into Unknown.
                if (!request.Status.Any())
                {
                    result.ErrorCode = ErrorCode.Success;
                    return result;
                }

                var userPaths = new UserPaths(request.AuthKey, request.Collection);

                using (var repository = new Repository(userPaths))
                {
                    IdsGenericItem idsGenericItem = ScraperIdsController.Instance.GetIdsByItemId(repository, request.ItemId);

                    if (idsGenericItem == null)
                        return result;

                    var setRequest = new SetSaveYoutubeSearchRequest
                    {
                        ApiKey = request.ApiKey,
                        AuthKey = request.AuthKey,
                        ScraperId = idsGenericItem.ImdbId,
                        Status = request.Status,
                    };

                    SetSaveYoutubeSearchResult serverResult = null;
                    RenvetecClient client = new RenvetecClient();
                    serverResult = client.SaveYoutubeSearch(setRequest);

                    // The server's error code is passed through unchanged; a null reply keeps the
                    // initial Unknown.
                    if (serverResult != null)
                        result.ErrorCode = serverResult.ErrorCode;

                    return result;
                }
            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.Warning, null, null, ex, new List<string> { "Unable to /SaveYoutubeSearch" });
                result.ErrorCode = ErrorCode.Unknown;
                return result;
            }
        }

        #endregion

        #region Task

        /// <summary>
        /// Start a Task 
        /// </summary>
        public StartTaskResult Any(StartTaskRequest startTaskRequest)
        {
            // The request returns as soon as the task is started, with the result's default code;
            // it does not report whether the task itself succeeds.
            var result = new StartTaskResult();

            try
            {
                var userPaths = new UserPaths(startTaskRequest.AuthKey, startTaskRequest.Collection);

                // Faults of the returned task are logged through RunAsync. Only exceptions thrown
                // before Run returns its task reach the catch below.
                RunAsync(RecurringTasks.Run(startTaskRequest.TaskType, userPaths, false));
            }
            catch (Exception exception)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", exception);

                result.ErrorCode = ErrorCode.Unknown;
            }

            return result;
        }

        #endregion
    }

}
