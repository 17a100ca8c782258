/*
 * Handles item-level requests for a ServiceStack service: setting an item's seen state, listing
 * poster or background pictures, cancelling a scan and its SCAS task, assigning a server address,
 * resolving a title from an item's scraper id, and toggling an item's animated background. Most
 * handlers first check the API key, then open a per-user Repository from UserPaths built from
 * AuthKey and Collection. Handlers that write call SaveChanges after their changes. Every handler
 * catches all exceptions, logs them and returns ErrorCode.UnexpectedError rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using ServiceStack;
using ServiceStack.Common.Utils;
using ServiceStack.Logging;
using ServiceStack.Razor;
using Renvetec.Api;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Helpers;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer;
using Renvetec.BusinessLayer.Cloud;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.BusinessLayer.Security;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.Common;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using Renvetec.Models.Common;
using Renvetec.ScraperIdsManagement;
using Renvetec.Security;
using Renvetec.WebInterface;
using ItemType = Renvetec.Models.Common.ItemType;
using SeenState = Renvetec.Models.Common.SeenState;

namespace Renvetec.Api
{
    /// <summary>
    /// RenvetecService class
    /// </summary>
    public partial class RenvetecService : Service, IRenvetecService
    {
        /// <summary>
        /// Applies the requested seen state and returns refresh actions for the menu buttons
        /// affected by the change. With Recursive set, each id from GetPreviousEpisode is first
        /// marked Seen, and then the requested item gets the requested state. The ids returned by
        /// each DoWorkAsync call are collected, and only those ids are turned into button
        /// refreshes.
        /// </summary>
        public async Task<SetSeenStateResult> Any(SetSeenStateRequest setSeenStateRequest)
        {
            var result = new SetSeenStateResult();
            var taskManager = new LocalTaskManager();
            // The using block disposes the task item on every exit, including the early returns
            // for a bad key or an exception.
            using (var taskItem = taskManager.Create("ChangeStateTask", setSeenStateRequest.AuthKey, setSeenStateRequest.Collection))
            {
                try
                {
                    // Accepts local server, cloud server or Unity keys; any other result is
                    // returned as-is without touching the repository.
                    result.ErrorCode = ApiKeyHelper.CheckApiKey(setSeenStateRequest.ApiKey, ApiKeys.LocalServer, ApiKeys.CloudServer, ApiKeys.Unity);
                    if (result.ErrorCode != ErrorCode.Success)
                        return result;

                    var paths = new UserPaths(setSeenStateRequest.AuthKey, setSeenStateRequest.Collection);
                    using var repository = new Repository(paths as IUserPaths);
                    var changeStateTask = new ChangeStateTask(repository);

                    Guid[] buttonsToRefresh;
                    if (setSeenStateRequest.Recursive)
                    {
                        var ids = new List<Guid>();
                        // The requested id is skipped here so it is processed once, after this
                        // loop, with the requested state rather than Seen.
                        foreach (var id in repository.ItemRepository.GetPreviousEpisode(setSeenStateRequest.ItemId))
                        {
                            if (id != setSeenStateRequest.ItemId)
                                ids.AddRange(await changeStateTask.DoWorkAsync(id, SeenState.Seen));
                        }

                        // Runs last, so the requested state is what the target item ends up with;
                        // State is cast straight to SeenState without a range check.
                        ids.AddRange(await changeStateTask.DoWorkAsync(setSeenStateRequest.ItemId, (SeenState)setSeenStateRequest.State));
                        // Removes ids that several calls reported; for example, {A, B} and {B, C}
                        // become {A, B, C}.
                        buttonsToRefresh = ids.ToArray().Distinct().ToArray();
                    }
                    else
                        buttonsToRefresh = await changeStateTask.DoWorkAsync(setSeenStateRequest.ItemId, (SeenState)setSeenStateRequest.State);

                    // One SaveChanges persists every DoWorkAsync change, including all the
                    // recursive ones, before the refresh actions are built from the same
                    // repository.
                    repository.SaveChanges();
                    // Le scan et le scrap peuvent supprimer un élément et il faut donc continuer sans mettre à jour le bouton "VU", etc...
                    if (buttonsToRefresh != null)
                        result.ButtonsToRefresh = RefreshHelper.GetButtonRefreshActionsForMenus(repository, buttonsToRefresh, setSeenStateRequest.CurrentActiveMenus);
                }
                catch (Exception ex)
                {
                    // Logs through ILog from the service locator, unlike the other handlers, which
                    // use LogFormater; returning here still disposes the task item.
                    ServiceLocator.Current.GetInstance<ILog>().Error("Unexpected Error", ex);
                    result.ErrorCode = ErrorCode.UnexpectedError;
                    return result;
                }
            }

            // Reached only when the key check passed and no exception occurred.
            result.ErrorCode = ErrorCode.Success;
            return result;
        }

        /// <summary>
        /// Search pictures
        /// </summary>
        /// <param name="searchPictureRequest">The searchPictureRequest</param>
        /// <returns>SearchPictureResult</returns>
        public async Task<SearchPictureResult> Any(SearchPictureRequest searchPictureRequest)
        {
            // Only the Unity key is accepted. The check runs before the try, but its failure is
            // returned inside it.
            var errorCode = ApiKeyHelper.CheckApiKey(searchPictureRequest.ApiKey, ApiKeys.Unity);
            try
            {
                if (errorCode != ErrorCode.Success)
                    return new SearchPictureResult { ErrorCode = errorCode };

                var userPaths = new UserPaths(searchPictureRequest.AuthKey, searchPictureRequest.Collection);

                var searchEntities = new List<PictureResult>();

                // Any other PictureType leaves the list empty, so the result is Success with zero
                // entities.
                switch (searchPictureRequest.PictureType)
                {
                    case PictureType.ItemPoster:
                        var changePictureTask = new ChangePictureTask(userPaths, searchPictureRequest.ItemId);
                        searchEntities = await changePictureTask.GetFolderPictureResult();
                        break;
                    case PictureType.ItemBackground:
                        var changeBackdropTask = new ChangePictureTask(userPaths, searchPictureRequest.ItemId);
                        searchEntities = await changeBackdropTask.GetBackdropPictureResult();
                        break;
                }

                // Both branches create ChangePictureTask the same way and differ only in which
                // picture list they request.
                return new SearchPictureResult { SearchEntities = searchEntities.ToArray(), ErrorCode = ErrorCode.Success };
            }
            catch (Exception exception)
            {
                LogFormater.LogMessage(LogType.Error, searchPictureRequest?.AuthKey.ToString(), searchPictureRequest?.Collection, exception, new List<string>
                {
                    "Erreur dans SearchPictureRequest",
                    $"Type : {searchPictureRequest?.PictureType}",
                    $"Id : {searchPictureRequest?.ItemId}"
                }, null);
                return new SearchPictureResult { ErrorCode = ErrorCode.UnexpectedError };
            }
        }

        /// <summary>
        /// Cancel the scan and the SCAS task
        /// </summary>
        /// <param name="request">The request</param>
        /// <returns>CancelScasTaskResult</returns>
        public async Task<CancelScasTaskResult> Any(CancelScasTaskRequest request)
        {
            // Accepts local server or Unity keys. On success, ErrorCode keeps the Success value
            // set by the key check.
            CancelScasTaskResult result = new CancelScasTaskResult();
            try
            {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(request.ApiKey, ApiKeys.LocalServer, ApiKeys.Unity );
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                IScanManager scanManager = ServiceLocator.Current.GetInstance<IScanManager>();
                // The scan is cancelled before the SCAS task is flagged. Only the first task of
                // type "SCAS" for this user and collection is marked. Setting HasToStop does not
                // wait for that task to end. When no such task exists, the request still succeeds.
                scanManager.CancelScan(request.AuthKey, request.Collection);

                ITaskManager localTaskManager = ServiceLocator.Current.GetInstance<ITaskManager>();
                TaskItem task = localTaskManager.GetTasks(request.AuthKey, request.Collection).FirstOrDefault(p => p.Type == "SCAS");
                if (task != null)
                    task.HasToStop = true;
            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.Error, request?.AuthKey.ToString(), null, ex, new List<string> { "Erreur lors de la requête CancelScasTask" }, null);
                result.ErrorCode = ErrorCode.UnexpectedError;
            }

            return result;
        }

        /// <summary>
        /// Returns a server address from ICloudServiceHelper, with no API key check. When the
        /// locator returns null, ServerAddress stays unset and ErrorCode keeps its initial value.
        /// </summary>
        public async Task<ServerAttributionResult> Any(ServerAttributionRequest request)
        {
            var result = new ServerAttributionResult();
            try
            {
                var service = ServiceLocator.Current.GetInstance<ICloudServiceHelper>();
                if(service != null)
                    result.ServerAddress = service.ServerAttribution();
            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.Error, request?.AuthKey.ToString(), null, ex, new List<string> { "Erreur lors de l'attribution d'un serveur à un utilisateur" }, null);
                result.ErrorCode = ErrorCode.UnexpectedError;
            }

            return result;
        }

        /// <summary>
        /// Looks up the item's scraper and asks LocalCloudVideoIdToTitle for its title in the
        /// requested culture. If GetItem or GetScraperByItemId yields null, dereferencing it
        /// throws, and the request ends with UnexpectedError.
        /// </summary>
        public async Task<TitleByItemIdResult> Any(TitleByItemIdRequest request)
        {
            var result = new TitleByItemIdResult();
            try
            {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(request.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var paths = new UserPaths(request.AuthKey, request.Collection);
                using var repository = new Repository(paths);

                Item item = repository.ItemRepository.GetItem(request.ItemId);
                Scraper scraper = repository.ItemRepository.GetScraperByItemId(item.Id);
                LocalCloudVideoIdToTitle localCloudVideoIdToTitle = new LocalCloudVideoIdToTitle();
                // The model item type is converted to the API's common item type through the
                // ScraperIdsController singleton before the lookup.
                result.Title = await localCloudVideoIdToTitle.Get(scraper.ScraperId, ScraperIdsController.Instance.GetApiCommonItemTypeFromModelItemType(item.Type), request.CultureName);
            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.Error, request?.AuthKey.ToString(), request?.Collection?.ToString(), ex, new List<string> { "TitleByItemIdRequest" }, null);
                result.ErrorCode = ErrorCode.UnexpectedError;
            }

            return result;
        }

        /// <summary>
        /// Stores the animated-background flag on an item, with no API key check. For an episode,
        /// the flag is stored on its TV show instead.
        /// </summary>
        public async Task<SetIsAnimatedBackgroundEnabledResult> Any(SetIsAnimatedBackgroundEnabledRequest setIsAnimatedBackgroundEnabledRequest)
        {
            var result = new SetIsAnimatedBackgroundEnabledResult();

            try
            {
                using (var repository = new Repository(new UserPaths(setIsAnimatedBackgroundEnabledRequest.AuthKey, setIsAnimatedBackgroundEnabledRequest.Collection)))
                {
                    var item = repository.ItemRepository.GetItem(setIsAnimatedBackgroundEnabledRequest.ItemId);
                    // Redirects an episode to its show, so all episodes of one show share one
                    // setting; other item types are updated directly.
                    if (item.Type == ItemType.TVShowEpisode)
                        item = repository.ItemRepository.GetItem(repository.ItemRepository.GetTvShowIdFromEpisodeId(item.Id));

                    repository.ItemRepository.SetIsAnimatedBackgroundEnabled(item.Id, setIsAnimatedBackgroundEnabledRequest.EnableAnimatedBackground);

                    repository.SaveChanges();
                }

                // Success is set only after SaveChanges has returned and the repository has been
                // disposed.
                result.ErrorCode = ErrorCode.Success;
            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.Error, setIsAnimatedBackgroundEnabledRequest?.AuthKey.ToString(), setIsAnimatedBackgroundEnabledRequest?.Collection?.ToString(), ex, new List<string> { "SetAnimatedBackgroundRequest" }, null);
                result.ErrorCode = ErrorCode.UnexpectedError;
            }

            return result;
        }
    }
}
