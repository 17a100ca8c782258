/*
 * Handles a set of service requests for one user collection: reading the rips in progress from a
 * JSON file, configuring the NAS, serving pictures with a per-size cache on disk, and managing
 * sagas (groups), playback positions, menu filters, media removal and item deletion. Most handlers
 * share one shape. They build a result, check the API key against the allowed kinds through
 * ApiKeyHelper, and open a Repository scoped through UserPaths to the request's AuthKey and
 * Collection. They then do the work, call SaveChanges, and often compute ButtonRefresh actions for
 * the menus the client has open. Exceptions inside most handlers are caught, logged and turned
 * into ErrorCode.Failed, or into BadRequest for pictures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using ServiceStack;
using ServiceStack.Logging;
using Renvetec.Api.Common;
using Renvetec.Api.Common.NAS;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.Pictures;
using Renvetec.BusinessLayer.Saga;
using Renvetec.BusinessLayer.Scan;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.BusinessLayer.RenvetecNAS;
using Renvetec.Common;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using Renvetec.ScraperIdsManagement;
using Renvetec.BusinessLayer.Tasks;

namespace Renvetec.Api
{
    public partial class RenvetecService : Service, IRenvetecService
    {
        /// <summary>
        /// Reads rip status stored as JSON at a fixed file path. No API key is checked here.
        /// </summary>
        public async Task<GetRipsInProgressResult> Any(GetRipsInProgressRequest getRipsInProgressRequest)
        {
            var result = new GetRipsInProgressResult();
            var ripsInformationFilePath = @"E:\ServerFolders\Videos\.AutoRipTemp\RipsInformation.txt";
            try
            {
                // A missing file is not treated as an error: the empty result is returned as
                // created, with Rips unset.
                if (!System.IO.File.Exists(ripsInformationFilePath))
                    return result;

                var rips = System.IO.File.ReadAllText(ripsInformationFilePath);
                var ripsInProgressContainer = JsonConvert.DeserializeObject<RipsInProgressContainer>(rips);

                // An empty Rips list is reported as null rather than as an empty array, so callers
                // see null both when the file holds no container and when it holds no rips. If the
                // container deserializes but its Rips is null, Any throws and the catch below
                // reports Failed.
                result.Rips = ripsInProgressContainer != null && ripsInProgressContainer.Rips.Any() ? ripsInProgressContainer.Rips.ToArray() : null;

                return result;
            }
            catch (Exception exception)
            {
                // The failure is logged against the request's AuthKey, and the result goes back as
                // Failed with Rips unset.
                LogFormater.LogMessage(LogType.Error, getRipsInProgressRequest.AuthKey.ToString(), null, exception, new List<string> { "Erreur lors de GetRipsInProgressRequest" });

                result.ErrorCode = ErrorCode.Failed;

                return result;
            }
        }

        /// <summary>
        /// Only the local server key is accepted. The NAS token is first validated through
        /// RenvetecClient. Only then does RenvetecNASHelper apply it, and its boolean outcome maps
        /// to Success or Failed.
        /// </summary>
        public async Task<ConfigureNasResult> Any(ConfigureNasRequest statisticNasRequest)
        {
            var result = new ConfigureNasResult();
            try
            {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(statisticNasRequest.ApiKey, new[] { ApiKeys.LocalServer });
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var clientResult = await RenvetecClient.CheckToken(statisticNasRequest.RenvetecNasToken);

                if (clientResult.ErrorCode != ErrorCode.Success)
                {
                    // The error code from the token check is passed back unchanged, so the caller
                    // sees why the token was refused.
                    result.ErrorCode = clientResult.ErrorCode;
                    return result;
                }

                result.ErrorCode = RenvetecNASHelper.ConfigureNas(statisticNasRequest.RenvetecNasToken)
                    ? ErrorCode.Success
                    : ErrorCode.Failed;

                return result;
            }
            catch (Exception ex)
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Error("Unexpected Error", ex);
                result.ErrorCode = ErrorCode.Failed;
                return result;
            }
        }

        /// <summary>
        /// Serves a picture by hash as JPEG and caches resized copies per size folder. The lookup
        /// order is: first the cached copy in the folder for the requested Width and Height, then
        /// the original (null folder), which is resized and stored on the way out. Every path that
        /// does not return a picture ends in BadRequest, including a hash with no original.
        /// </summary>
        public HttpResult Any(PictureRequest pictureRequest)
        {
            try
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();

                ErrorCode apiKeyResult = ApiKeyHelper.CheckApiKey(pictureRequest.ApiKey, ApiKeys.LocalServer, ApiKeys.Unity, ApiKeys.CloudServer);
                if (apiKeyResult != ErrorCode.Success)
                    return new HttpResult(HttpStatusCode.BadRequest);

                var pictureManager = PictureManagerFactory.Create(pictureRequest.AuthKey, pictureRequest.Collection);
                // The size folder is derived from the requested dimensions, so each distinct Width
                // and Height pair has its own cache location.
                var sizeFolder = pictureManager.SizeFolder(pictureRequest.Width, pictureRequest.Height);

                if (pictureManager.Exists(pictureRequest.Hash, sizeFolder))
                {
                    try
                    {
                        var resizedPicture = pictureManager.ReadAllBytes(pictureRequest.Hash, sizeFolder);
                        return new HttpResult(resizedPicture, "image/jpeg");
                    }
                    catch (Exception exception)
                    {
                        // If the cached copy exists but cannot be read, the error is logged and
                        // control falls through to rebuild the picture from the original instead
                        // of failing.
                        logger.Error("Unable to load the existing picture", exception);
                    }
                }

                if (pictureManager.Exists(pictureRequest.Hash, null))
                {
                    var size = new Size();

                    size.Width = pictureRequest.Width;
                    size.Height = pictureRequest.Height;

                    var pictureHelper = ServiceLocator.Current.GetInstance<IPictureHelper>();

                    try
                    {
                        byte[] file = pictureManager.ReadAllBytes(pictureRequest.Hash, null);

                        // Resizing happens only when both dimensions are non-zero. A request of
                        // 300 by 0, for example, gets the original bytes unchanged, and nothing is
                        // written to the cache.
                        if (pictureRequest.Height != 0 && pictureRequest.Width != 0)
                        {
                            var originalSize = pictureHelper.GetImageSize(file);
                            // pictureHelper computes the target size from the original dimensions
                            // and the requested box, then re-encodes the image at that size.
                            size = pictureHelper.ResizeUniformToFill(originalSize.Width, originalSize.Height, pictureRequest.Width, pictureRequest.Height);
                            byte[] bytes = pictureHelper.GetImage(file, size);

                            // When the computed size equals the original and re-encoding did not
                            // make the file smaller, the original is kept, and UseOriginal records
                            // that choice for this size folder. For example, if a 400 by 600
                            // original yields a computed size of 400 by 600 and a 52000 byte
                            // re-encode against its 48000 bytes, the 48000 original bytes are
                            // sent.
                            if (size.Equals(originalSize) && bytes.Length >= file.Length)
                            {
                                pictureManager.UseOriginal(pictureRequest.Hash, sizeFolder);
                                return new HttpResult(file, "image/jpeg");
                            }

                            // Otherwise the resized bytes are stored in the size folder, so the
                            // next request with the same dimensions is answered by the first
                            // Exists check above.
                            pictureManager.WriteAllBytes(pictureRequest.Hash, bytes, sizeFolder);
                            return new HttpResult(bytes, "image/jpeg");
                        }
                        return new HttpResult(file, "image/jpeg");
                    }
                    catch (Exception exception)
                    {
                        // A failure while reading or resizing the original is logged, and the
                        // method falls out to the final BadRequest.
                        logger.Error("Unable to get return a picture", exception);
                    }
                }
            }
            catch (Exception exception)
            {
                // The null-conditional accesses let this log entry be built even when the request
                // object itself is null.
                LogFormater.LogMessage(LogType.Error, pictureRequest?.AuthKey.ToString(), pictureRequest?.Collection, exception, new List<string>
                {
                    "Erreur dans Any<Picture Request>",
                    "Width : " + pictureRequest?.Width,
                    "Height : " + pictureRequest?.Height,
                    "Hash : " + pictureRequest?.Hash
                });
            }

            // Reached when neither a cached copy nor an original exists, or after any logged
            // failure above.
            return new HttpResult(HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// Stores the media's playback position and chosen audio and subtitle tracks for the user.
        /// Exceptions from the repository are not caught here and propagate to the caller; success
        /// returns a new ErrorCodeResult.
        /// </summary>
        public ErrorCodeResult Any(SetPlaybackPositionRequest setPlaybackPositionRequest)
        {
            var userPaths = new UserPaths(setPlaybackPositionRequest.AuthKey, setPlaybackPositionRequest.Collection);
            using (var repository = new Repository(userPaths))
            {
                repository.ItemRepository.SetPlayInfo(setPlaybackPositionRequest.MediaId, setPlaybackPositionRequest.AuthKey, setPlaybackPositionRequest.Audio,
                    setPlaybackPositionRequest.Subtitles, setPlaybackPositionRequest.Position);
                repository.SaveChanges();
            }

            return new ErrorCodeResult();
        }

        /// <summary>
        /// Lists poster and background hashes for the records that GetPosterandBackgroundHash
        /// returns for a DateTime built from the RecentDate ticks. Each PicturePerfect becomes two
        /// entries, poster first then background, which share its date ticks and item type, so
        /// three records give six entries. An empty set gives an empty array with Success.
        /// </summary>
        public PicturesHashResult Any(PicturesHashRequest picturesHashRequest)
        {
            var result = new PicturesHashResult();

            try
            {
                var pictures = new List<PictureHash>();
                using (var repository = new Repository(new UserPaths(picturesHashRequest.AuthKey, picturesHashRequest.Collection)))
                {
                    PicturePerfect[] perfects = repository.ItemRepository.GetPosterandBackgroundHash(new DateTime(picturesHashRequest.RecentDate));

                    foreach (PicturePerfect perfect in perfects)
                    {
                        // Enum.Parse maps the record's Item to ItemType by its name, so a name
                        // that ItemType lacks throws, and the whole result becomes Failed.
                        var posterHash = new PictureHash { Hash = perfect.PosterHash, Date = perfect.Date.Ticks, Type = PictureEnum.Poster, ItemType = (ItemType)Enum.Parse(typeof(ItemType), perfect.Item.ToString()) };
                        pictures.Add(posterHash);
                        // The background entry reuses the poster's parsed ItemType, so parsing
                        // happens once per record.
                        var backgroundHash = new PictureHash { Hash = perfect.BackgroundHash, Date = perfect.Date.Ticks, Type = PictureEnum.Background, ItemType = posterHash.ItemType };
                        pictures.Add(backgroundHash);
                    }

                    result.Pictures = pictures.ToArray();
                    result.ErrorCode = ErrorCode.Success;
                }
                return result;
            }
            catch (Exception exception)
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Error("Unable to get return a background and picture hash", exception);
                result.ErrorCode = ErrorCode.Failed;
                return result;
            }
        }

        /// <summary>
        /// Only the Unity key is accepted. On success the whole result object is replaced by the
        /// one SagaRequestHandler returns, so its ErrorCode comes from the handler.
        /// </summary>
        public async Task<SagaNameResult> Any(SagaNameRequest sageNameRequest)
        {
            var result = new SagaNameResult();
            try
            {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(sageNameRequest.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var sagaManager = new SagaRequestHandler();
                result = await sagaManager.GetSagaNameForMovieAsync(sageNameRequest);
                return result;
            }
            catch (Exception exception)
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Error("Unexpected Error", exception);
                result.ErrorCode = ErrorCode.Failed;
                return result;
            }
        }

        /// <summary>
        /// Only the Unity key is accepted. The saga creation task is handed to RunAsync and its
        /// outcome is not read here, so the returned ErrorCode reflects only the key check.
        /// </summary>
        public CreateMissingSagaResult Any(CreateMissingSagaRequest request)
        {
            var result = new CreateMissingSagaResult();
            try
            {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(request.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var userPaths = new UserPaths(request.AuthKey, request.Collection);
                var sagaManager = new SagaRequestHandler();

                RunAsync(sagaManager.CreateMissingSagaTask(userPaths));
                return result;
            }
            catch (Exception exception)
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Error("Unexpected Error", exception);
                result.ErrorCode = ErrorCode.Failed;
                return result;
            }

        }

        /// <summary>
        /// The key check sits outside the try and runs before any saga work. A null saga id from
        /// the handler is reported as Failed; otherwise the new or updated saga id is returned in
        /// GroupId.
        /// </summary>
        public async Task<PutGroupResult> Any(PutGroupRequest putRequest)
        {
            var result = new PutGroupResult();
            result.ErrorCode = ApiKeyHelper.CheckApiKey(putRequest.ApiKey, ApiKeys.Unity);
            if (result.ErrorCode != ErrorCode.Success)
                return result;

            try
            {
                var sagaManager = new SagaRequestHandler();
                var sagaId = await sagaManager.PutGroupRequest(putRequest);

                if (!sagaId.HasValue)
                {
                    result.ErrorCode = ErrorCode.Failed;
                    return result;
                }

                var buttonsToRefresh = new List<ButtonRefresh>();
                // Buttons are refreshed for the saga plus every added and removed item. For
                // example, saga S with add [A, B] and remove [C] gives [S, A, B, C]; duplicates
                // are not removed.
                var idToRefresh = new List<Guid> { sagaId.Value };

                result.GroupId = sagaId.Value;

                if (putRequest.ItemsToAdd != null)
                    idToRefresh.AddRange(putRequest.ItemsToAdd);

                if (putRequest.ItemsToRemove != null)
                    idToRefresh.AddRange(putRequest.ItemsToRemove);

                var userPaths = new UserPaths(putRequest.AuthKey, putRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    // Refresh actions are limited to the menus the client reports as currently
                    // active. On this path ErrorCode stays at the Success set by the key check.
                    buttonsToRefresh.AddRange(RefreshHelper.GetButtonRefreshActionsForMenus(repository, idToRefresh.ToArray(), putRequest.CurrentActiveMenusGuids));
                    result.ButtonsToRefresh = buttonsToRefresh.ToArray();
                }
            }
            catch (Exception exception)
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Error("Unexpected Error", exception);
                result.ErrorCode = ErrorCode.Failed;
            }

            return result;
        }

        // Used to make a collection (Saga) to be displayed in Unity (previously Group)
        public async Task<ErrorCodeResult> Any(SetGroupSagaRequest setGroupSagaRequest)
        {
            // Only the Unity key is accepted. On success the result from SagaRequestHandler
            // replaces this one entirely.
            var result = new ErrorCodeResult();
            result.ErrorCode = ApiKeyHelper.CheckApiKey(setGroupSagaRequest.ApiKey, ApiKeys.Unity);
            if (!result.ErrorCode.Equals(ErrorCode.Success))
                return result;

            try
            {
                var sagaManager = new SagaRequestHandler();
                result = await sagaManager.SetGroupSagaRequest(setGroupSagaRequest);
                return result;
            }
            catch (Exception exception)
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Error("Unexpected Error", exception);
                result.ErrorCode = ErrorCode.Failed;
                return result;
            }
        }

        /// <summary>
        /// Copies a member item's picture hashes onto a saga item. When the saga has no scraper
        /// link yet, it also gives the saga the member's scraper id and name. Only non-empty hashes
        /// overwrite, so an item with a poster but no background leaves the saga's background as it
        /// was.
        /// </summary>
        public SetGroupPictureResult Any(SetGroupPictureRequest setGroupPictureRequest)
        {
            var result = new SetGroupPictureResult();
            result.ErrorCode = ApiKeyHelper.CheckApiKey(setGroupPictureRequest.ApiKey, ApiKeys.Unity);
            if (!result.ErrorCode.Equals(ErrorCode.Success))
                return result;

            try
            {
                var userPaths = new UserPaths(setGroupPictureRequest.AuthKey, setGroupPictureRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    var sagaItem = repository.ItemRepository.GetItem(setGroupPictureRequest.GroupId);
                    var itemWithPicture = repository.ItemRepository.GetItem(setGroupPictureRequest.ItemId);

                    // If the member item is not found, nothing is copied, but the save and refresh
                    // below still run. A missing saga item throws no later than the refresh step,
                    // and the result is Failed.
                    if (itemWithPicture != null)
                    {
                        if (!string.IsNullOrEmpty(itemWithPicture.PosterHash))
                            sagaItem.PosterHash = itemWithPicture.PosterHash;

                        if (!string.IsNullOrEmpty(itemWithPicture.BackgroundHash))
                            sagaItem.BackgroundHash = itemWithPicture.BackgroundHash;

                        var itemScraperId = ScraperIdsController.Instance.GetScraperByItemId(repository, setGroupPictureRequest.ItemId);
                        var sagaScraperId = ScraperIdsController.Instance.GetScraperByItemId(repository, setGroupPictureRequest.GroupId);

                        // An existing scraper link on the saga is kept. A new Scraper row with a
                        // fresh id is created only when the item has a link and the saga has none.
                        if (itemScraperId != null && sagaScraperId == null)
                        {
                            sagaScraperId = new Scraper
                            {
                                Id = Guid.NewGuid(),
                                ItemId = sagaItem.Id,
                                ScraperId = itemScraperId.ScraperId,
                                ScraperName = itemScraperId.ScraperName
                            };
                            repository.VideoRepository.CreateScraper(sagaScraperId);
                        }
                    }

                    // The hash and scraper changes are saved before the refresh buttons for the
                    // saga item are computed.
                    repository.SaveChanges();

                    result.ButtonsToRefresh = RefreshHelper.GetButtonRefreshActionsForMenus(repository, new[] { sagaItem.Id }, setGroupPictureRequest.CurrentActiveMenus);
                }
            }
            catch (Exception exception)
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Error("Unexpected Error", exception);
                result.ErrorCode = ErrorCode.Failed;
            }

            return result;
        }

        public PathMediaResult Any(PathMediaRequest pathMediaRequest)
        {
            var result = new PathMediaResult();
            try
            {
                var userPaths = new UserPaths(pathMediaRequest.AuthKey, pathMediaRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    // For a TV show, the path of one of its episodes is returned; for any other
                    // button type, the item's own path is returned.
                    if (pathMediaRequest.ButtonType == ButtonType.TVShow)
                        result.Path = repository.ItemRepository.GetAnyEpisodePathFromTvShow(pathMediaRequest.Id);
                    else
                        result.Path = repository.ItemRepository.GetItemPath(pathMediaRequest.Id);

                    result.ErrorCode = ErrorCode.Success;
                    return result;
                }
            }
            catch (Exception exception)
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Error("Unexpected Error", exception);
                result.ErrorCode = ErrorCode.Failed;
                return result;
            }
        }

        public ErrorCodeResult Any(SetMenuFiltersRequest setMenuFiltersRequest)
        {
            var result = new ErrorCodeResult();

            try
            {
                var userPaths = new UserPaths(setMenuFiltersRequest.AuthKey, setMenuFiltersRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    // Replaces the stored filters of menu Id and saves them; any failure becomes
                    // Failed.
                    repository.MenuRepository.SetFilters(setMenuFiltersRequest.Id, setMenuFiltersRequest.Filters);
                    repository.SaveChanges();
                }
                result.ErrorCode = ErrorCode.Success;

                return result;
            }
            catch (Exception exception)
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Error("Unexpected Error", exception);
                result.ErrorCode = ErrorCode.Failed;
                return result;
            }
        }

        public MenuFiltersResult Any(MenuFiltersRequest menuFilterRequest)
        {
            var result = new MenuFiltersResult();
            try
            {
                var userPaths = new UserPaths(menuFilterRequest.AuthKey, menuFilterRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    // Reads back the filters stored for menu Id, as written by the
                    // SetMenuFiltersRequest handler.
                    result.Result = repository.MenuRepository.GetFilters(menuFilterRequest.Id);
                    result.ErrorCode = ErrorCode.Success;
                }
            }
            catch (Exception exception)
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Error("Unexpected Error", exception);
                result.ErrorCode = ErrorCode.Failed;
            }
            return result;
        }

        public ErrorCodeResult Any(RemoveMediasRequest removeMediasRequest)
        {
            var result = new ErrorCodeResult();
            // A null PathArray means there is nothing to remove, so Success is returned before the
            // API key is even checked. Otherwise the Unity and local server keys are accepted.
            if (removeMediasRequest.PathArray == null)
            {
                result.ErrorCode = ErrorCode.Success;
                return result;
            }
            try
            {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(removeMediasRequest.ApiKey, ApiKeys.Unity, ApiKeys.LocalServer);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var userPaths = new UserPaths(removeMediasRequest.AuthKey, removeMediasRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    foreach (string path in removeMediasRequest.PathArray)
                    {
                        // The boolean each deletion returns is not used; the loop continues
                        // whatever it is.
                        bool succced = repository.MediaScasErrorRepository.DeleteMediaScasErrorByPath(path);
                    }
                    // Force the scanner to refresh the media
                    repository.SettingsRepository.SetDictValue(DatabaseParameters.ScanResult, DateTime.UtcNow.Ticks);
                    // This first save commits the scan-error deletions and the scan marker. The
                    // videos for these paths are then looked up, disabled through
                    // MediaToDeleteTask and saved separately.
                    repository.SaveChanges();

                    var videoGuids = repository.VideoRepository.GetVideoGuid(removeMediasRequest.PathArray);
                    var mediaToDeleteTask = new MediaToDeleteTask(repository);
                    mediaToDeleteTask.DisableMedia(userPaths, videoGuids);
                    repository.SaveChanges();
                }
                result.ErrorCode = ErrorCode.Success;
                return result;
            }
            catch (Exception ex1)
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Error("Remove Medias Failed", ex1);
                result.ErrorCode = ErrorCode.Failed;
                return result;
            }
        }

        /// <summary>
        /// Accepts the Unity and local server keys. Item deletion returns the ids whose buttons
        /// need refreshing. Category deletion, and any other type, leave idToRefresh null, so the
        /// reply carries an empty button array.
        /// </summary>
        public DeleteItemResult Any(DeleteItemRequest deleteItemRequest)
        {
            var result = new DeleteItemResult();
            try
            {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(deleteItemRequest.ApiKey, ApiKeys.Unity, ApiKeys.LocalServer);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var userPaths = new UserPaths(deleteItemRequest.AuthKey, deleteItemRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    Guid[] idToRefresh = null;
                    switch (deleteItemRequest.Type)
                    {
                        case DeleteType.Item:
                            idToRefresh = repository.ItemRepository.Delete(deleteItemRequest.Id, true);
                            break;
                        case DeleteType.Category:
                            repository.CategoryRepository.Delete(deleteItemRequest.Id);
                            break;
                    }

                    repository.SaveChanges();
                    var buttons = new List<ButtonRefresh>();
                    if (idToRefresh != null)
                    {
                        buttons = RefreshHelper.GetButtonRefreshActionsForMenus(repository, idToRefresh, deleteItemRequest.CurrentActiveMenus).ToList();

                        // After the buttons for the affected ids, each open menu also gets a
                        // refresh entry for the deleted id itself. CurrentActiveMenus must be
                        // non-null here, or the foreach throws and the result is Failed.
                        foreach (var currentActiveMenu in deleteItemRequest.CurrentActiveMenus)
                        {
                            RefreshHelper.CreateButtonToRefresh(currentActiveMenu, buttons, deleteItemRequest.Id);
                        }
                    }

                    result.ButtonsToRefresh = buttons.ToArray();
                }
                result.ErrorCode = ErrorCode.Success;
                return result;
            }
            catch (Exception ex1)
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Error("Unexpected Error", ex1);
            }
            // Only the exception path reaches these lines, because the success path returns inside
            // the try.
            result.ErrorCode = ErrorCode.Failed;
            return result;
        }
    }
}
