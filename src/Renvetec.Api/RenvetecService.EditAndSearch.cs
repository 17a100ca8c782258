#region Usings

using Newtonsoft.Json.Linq;
using ServiceStack;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer;
using Renvetec.BusinessLayer.SearchEngine;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.Common;
using Renvetec.Common.Database;
using Renvetec.Common.Scrap;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Renvetec.Api.Common.Requests;
using Renvetec.BusinessLayer.Scrap;
using Microsoft.Practices.ServiceLocation;
using ModelItemType = Renvetec.Models.Common.ItemType;

#endregion

namespace Renvetec.Api
{
    public partial class RenvetecService : Service, IRenvetecService
    {
        #region Any

        /// <summary>
        /// Récupère une liste de médias en erreurs de scas
        /// </summary>
        /// <param name="scasMediaErrorListRequest"></param>
        /// <returns></returns>
        public ScasMediaErrorListResult Any(ScasMediaErrorListRequest scasMediaErrorListRequest)
        {
            var result = new ScasMediaErrorListResult();

            var errorCode = ApiKeyHelper.CheckApiKey(scasMediaErrorListRequest.ApiKey, ApiKeys.Unity);
            if (errorCode != ErrorCode.Success)
            {
                result.ErrorCode = errorCode;
                return result;
            }

            try
            {
                var userPaths = new UserPaths(scasMediaErrorListRequest.AuthKey, scasMediaErrorListRequest.Collection);

                var cleaner = new TitleCleaner();
                var mediaScasList = new List<MediaScas>();
                using (var repository = new Repository(userPaths))
                {
                    var titleCleanerConfiguration = repository.SettingsRepository.GetDictValue(DatabaseParameters.ExcludedWords);
                    var isTitleCleanerActivated = repository.SettingsRepository.GetDictValue<bool>(DatabaseParameters.IsExcludeAtFirstFind);

                    cleaner.InitFromString(titleCleanerConfiguration, isTitleCleanerActivated);

                    var scasMediaErrors = repository.MediaScasErrorRepository.GetMediasScasError(scasMediaErrorListRequest.Take, scasMediaErrorListRequest.Skip);
                    foreach (var scasmedia in scasMediaErrors)
                    {
                        var element = new MediaScas { Path = scasmedia.Path, Type = scasmedia.Type.To<ItemType>() , Hash = scasmedia.Hash};
                        switch (element.Type)
                        {
                            case ItemType.Movie:
                                element.Title = cleaner.CleanMovieTitle(PathHelper.GetFileNameWithoutExtension(element.Path));
                                break;
                            case ItemType.TVShowEpisode:
                                element.Title = cleaner.CleanMovieTitle(PathHelper.GetFileNameWithoutExtension(element.Path));
                                break;
                            case ItemType.Custom:
                                element.Title = cleaner.CleanMovieTitle(PathHelper.GetFileNameWithoutExtension(element.Path));
                                break;
                        }

                        mediaScasList.Add(element);
                    }

                    repository.SaveChanges();
                }

                result.MediaScasErrors = mediaScasList;
            }
            catch (Exception e)
            {
                result.ErrorCode = ErrorCode.Exception;
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", e);
            }
            return result;
        }
        /// <summary>
        /// Recupère un résultat de recherche selon un mot clé
        /// </summary>
        /// <param name="searchDatabaseRequest"></param>
        /// <returns>
        /// SearchResult
        /// </returns>
        public SearchResult Any(SearchRequest searchDatabaseRequest)
        {
            var result = new SearchResult();
            try
            {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(searchDatabaseRequest.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var userPaths = new UserPaths(searchDatabaseRequest.AuthKey, searchDatabaseRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    var search = new Search(searchDatabaseRequest.Type, searchDatabaseRequest.Word);
                    result.Items = search.SearchInDb(repository, searchDatabaseRequest.IsParentalControlActive);
                    result.ErrorCode = ErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", e);
                result.ErrorCode = ErrorCode.Exception;
            }
            return result;
        }

        /// <summary>
        /// Crée un item vide depuis un chemin
        /// </summary>
        /// <returns></returns>
        public async Task<CreateEmptyResult> Any(CreateEmptyRequest createEmptyRequest)
        {
            var createEmptyResult = new CreateEmptyResult { ErrorCode = ApiKeyHelper.CheckApiKey(createEmptyRequest.ApiKey, ApiKeys.LocalServer, ApiKeys.CloudServer, ApiKeys.Unity) };
            if (createEmptyResult.ErrorCode != ErrorCode.Success)
                return createEmptyResult;

            try
            {
                var userPaths = new UserPaths(createEmptyRequest.AuthKey, createEmptyRequest.Collection);

                if (string.IsNullOrEmpty(createEmptyRequest.Path))
                    return createEmptyResult;

                var scas = new SCAS(userPaths);

                ScanAnalyseResult result = await scas.CreateEmptyItem(createEmptyRequest.Path, createEmptyRequest.Hash, createEmptyRequest.FileSize, createEmptyRequest.TechnicalInformation);

                if (result?.ItemEdited == null)
                {
                    createEmptyResult.ErrorCode = ErrorCode.Exception;
                    return createEmptyResult;
                }

                using (var repository = new Repository(userPaths))
                {
                    createEmptyResult.ButtonToRefresh = RefreshHelper.GetButtonRefreshActionsForMenus(repository, result.ItemEdited, createEmptyRequest.CurrentActiveMenus);
                }
                return createEmptyResult;
            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.ServerError, createEmptyRequest.AuthKey.ToString(), createEmptyRequest.Collection, ex, new List<string> { "Erreur lors de la création d'un item vide" });
                createEmptyResult.ErrorCode = ErrorCode.Exception;
                return createEmptyResult;
            }
        }

        /// <summary>
        /// Rescrape un Item en Item Empty
        /// </summary>
        /// <returns></returns>
        public async Task<RescrapToEmptyResult> Any(RescrapToEmptyRequest rescrapToEmptyRequest)
        {
            var rescrapToEmptyResult = new RescrapToEmptyResult();
            try
            {
                rescrapToEmptyResult.ErrorCode = ApiKeyHelper.CheckApiKey(rescrapToEmptyRequest.ApiKey, ApiKeys.LocalServer, ApiKeys.Unity);
                if (rescrapToEmptyResult.ErrorCode != ErrorCode.Success)
                    return rescrapToEmptyResult;

                return await RescrapHelper.RescrapToEmpty(rescrapToEmptyRequest);
            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.ServerError, rescrapToEmptyRequest.AuthKey.ToString(), rescrapToEmptyRequest.Collection, ex, new List<string> { "Erreur lors du rescrap d'un item en item vide" });
                rescrapToEmptyResult.ErrorCode = ErrorCode.Exception;
                return rescrapToEmptyResult;
            }
        }
        
        /// <summary>
        /// prise en compte d'un put pour une bdd
        /// </summary>
        /// <returns></returns>
#if RENVETEC_DUPLICATE_ENDPOINTS // the fuller copy of this endpoint is built (README)
        public async Task<PutItemResult> Any(PutItemRequest putItemRequest)
        {
            var putItemResult = new PutItemResult { ErrorCode = ApiKeyHelper.CheckApiKey(putItemRequest.ApiKey, ApiKeys.Device, ApiKeys.Unity) };
            if (putItemResult.ErrorCode != ErrorCode.Success)
                return putItemResult;

            if (putItemRequest.Json == null)
            {
                putItemResult.ErrorCode = putItemResult.ErrorCode = ErrorCode.JsonFileNotFound;
                return putItemResult;
            }

            try
            {
                var sync = new SynchronizeEx();
                var userPaths = new UserPaths(putItemRequest.AuthKey, putItemRequest.Collection);

                putItemResult.ErrorCode = sync.IntegrateSynchronizeFiles(putItemRequest.Json, userPaths);

               
                return putItemResult;

            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.ServerError, putItemRequest.AuthKey.ToString(), putItemRequest.Collection, ex, new List<string> { "Erreur lors de l'intégration d'un fichier de synchro en serveur" });
                RemoveJsonFileSynched(putItemRequest.Json);
                putItemResult.ErrorCode = ErrorCode.Exception;
                return putItemResult;
            }
        }
#endif

        /// <summary>
        /// Set la propriété AllowedForChildren d'un item
        /// </summary>
        /// <param name="setAllowedForChildrenRequest"></param>
        /// <returns></returns>
        public async Task<SetAllowedForChildrenResult> Any(SetAllowedForChildrenRequest setAllowedForChildrenRequest)
        {
            var setAllowedForChildrenResult = new SetAllowedForChildrenResult();
            var localTaskManager = new LocalTaskManager();
            try
            {
                var userPaths = new UserPaths(setAllowedForChildrenRequest.AuthKey, setAllowedForChildrenRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    repository.ItemRepository.SetIsAllowedForChildrenBooleean(setAllowedForChildrenRequest.ItemId, setAllowedForChildrenRequest.AllowedForChildren);
                    repository.SaveChanges();

                    setAllowedForChildrenResult.ButtonsToRefresh = RefreshHelper.GetButtonRefreshActionsForMenus(repository, new[] { setAllowedForChildrenRequest.ItemId }, setAllowedForChildrenRequest.CurrentActiveMenus);
                }
                setAllowedForChildrenResult.ErrorCode = ErrorCode.Success;
                return setAllowedForChildrenResult;
            }
            catch (Exception ex)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", ex);
                setAllowedForChildrenResult.ErrorCode = ErrorCode.Exception;
                return setAllowedForChildrenResult;
            }
        }
        /// <summary>
        /// Set la propriété SeenState d'un item
        /// </summary>
        /// <param name="setSeenStateRequest"></param>
        /// <returns></returns>
#if RENVETEC_DUPLICATE_ENDPOINTS // the fuller copy of this endpoint is built (README)
        public async Task<SetSeenStateResult> Any(SetSeenStateRequest setSeenStateRequest)
        {
            var setSeenStateResult = new SetSeenStateResult { ErrorCode = ApiKeyHelper.CheckApiKey(setSeenStateRequest.ApiKey, ApiKeys.Remote, ApiKeys.Device, ApiKeys.Unity) };
            if (setSeenStateResult.ErrorCode != ErrorCode.Success)
                return setSeenStateResult;

            try
            {
                var userPaths = new UserPaths(setSeenStateRequest.AuthKey, setSeenStateRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    repository.ItemRepository.SetSeenStateBooleean(setSeenStateRequest.ItemId, setSeenStateRequest.SeenState);
                    repository.SaveChanges();

                    setSeenStateResult.ButtonsToRefresh = RefreshHelper.GetButtonRefreshActionsForMenus(repository, new[] { setSeenStateRequest.ItemId }, setSeenStateRequest.CurrentActiveMenus);
                }
                return setSeenStateResult;
            }
            catch (Exception ex)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", ex);
                setSeenStateResult.ErrorCode = ErrorCode.Exception;
                return setSeenStateResult;
            }
        }
#endif

        /// <summary>
        /// Post un Edit
        /// </summary>
        /// <param name="editRequest"></param>
        /// <returns></returns>
        public ErrorCodeResult Any(EditRequest editRequest)
        {
            var result = new ErrorCodeResult { ErrorCode = ApiKeyHelper.CheckApiKey(editRequest.ApiKey, ApiKeys.LocalServer, ApiKeys.Unity) };
            try
            {
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var userPaths = new UserPaths(editRequest.AuthKey, editRequest.Collection);

                using (var repository = new Repository(userPaths))
                {
                    var editTask = new EditTask(repository, editRequest.Media);
                    bool editIsActivatedForUser = false;
                    //Items de type video/movie/episode
                    if (editRequest.Media.Type == MediaType.Movie || editRequest.Media.Type == MediaType.Custom)
                        editIsActivatedForUser = editTask.EditVideoOrEpisode();

                    else if (editRequest.Media.Type == MediaType.TVShowEpisode)
                        editIsActivatedForUser = editTask.EditVideoOrEpisode();

                    //Si le edit a été fait sur un compte, envoi une notification
                    if (editIsActivatedForUser)
                    {
                        var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();
                        taskManager.EnqueueNotification(userPaths.UserId, userPaths.Collection, "black", 3, "ThanksForScraping");
                    }

                    repository.SaveChanges();
                }
                result.ErrorCode = ErrorCode.Success;
                return result;
            }
            catch (Exception ex)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", ex);
                result.ErrorCode = ErrorCode.Exception;
                return result;
            }
        }

        /// <summary>
        /// Edite les category links d'un item
        /// </summary>
        /// <param name="editCategoryLinksRequest"></param>
        /// <returns></returns>
        public EditCategoryLinksResult Any(EditCategoryLinksRequest editCategoryLinksRequest)
        {
            var result = new EditCategoryLinksResult();
            result.ErrorCode = ApiKeyHelper.CheckApiKey(editCategoryLinksRequest.ApiKey, ApiKeys.LocalServer, ApiKeys.Unity);

            try
            {
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var userPaths = new UserPaths(editCategoryLinksRequest.AuthKey, editCategoryLinksRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    repository.CategoryRepository.EditCategoryLinks(editCategoryLinksRequest.ItemId, editCategoryLinksRequest.Categories);
                    repository.SaveChanges();

                    repository.ItemRepository.RefreshParentCategories(editCategoryLinksRequest.ItemId);
                    repository.SaveChanges();
                }

                result.ErrorCode = ErrorCode.Success;
                return result;
            }
            catch (Exception ex)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", ex);
                result.ErrorCode = ErrorCode.Exception;
                return result;
            }
        }
        
        /// <summary>
        /// recherche deux images différentes de l'url cible
        /// </summary>
        /// <param name="searchPictureRequest"></param>
        /// <returns></returns>
#if RENVETEC_DUPLICATE_ENDPOINTS // the fuller copy of this endpoint is built (README)
        public async Task<SearchPictureResult> Any(SearchPictureRequest searchPictureRequest)
        {
            var searchPictureResult = new SearchPictureResult();
            try
            {
                var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();
                using (taskManager.Create(ApiMethodType.SearchPictures, searchPictureRequest.AuthKey, searchPictureRequest.Collection))
                {
                    searchPictureResult.ErrorCode = ApiKeyHelper.CheckApiKey(searchPictureRequest.ApiKey,  ApiKeys.Unity);
                    if (searchPictureResult.ErrorCode != ErrorCode.Success)
                        return searchPictureResult;

                    var userPaths = new UserPaths(searchPictureRequest.AuthKey, searchPictureRequest.Collection);
                    var searchPictureTask = new SearchPicturesTask(userPaths);

                    SearchPictureResult temp = await searchPictureTask.Execute(searchPictureRequest);

                    if (temp.ErrorCode != ErrorCode.Success)
                    {
                        return temp;
                    }

                    searchPictureResult.AddUrls(temp);
                    
                    searchPictureResult.ErrorCode = ErrorCode.Success;
                    return searchPictureResult;
                }
            }
            catch (Exception ex)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", ex);
                searchPictureResult.ErrorCode = ErrorCode.Exception;
                return searchPictureResult;
            }
        }
#endif
        
        /// <summary>
        /// Change la picture d'une picture
        /// </summary>
        /// <param name="changePictureRequest"></param>
        /// <returns></returns>
        public ChangePictureResult Any(ChangePictureRequest changePictureRequest)
        {
            var changePictureResult = new ChangePictureResult();
            try
            {
                var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();
                using (taskManager.Create("ChangePicture", changePictureRequest.AuthKey, changePictureRequest.Collection))
                {
                    changePictureResult.ErrorCode = ApiKeyHelper.CheckApiKey(changePictureRequest.ApiKey, ApiKeys.CloudServer, ApiKeys.Unity);
                    if (changePictureResult.ErrorCode != ErrorCode.Success)
                        return changePictureResult;

                    var userPaths = new UserPaths(changePictureRequest.AuthKey, changePictureRequest.Collection);
                    
                    string hash = "";
                    if (changePictureRequest.PictureType == PictureType.ItemPoster || changePictureRequest.PictureType == PictureType.ItemBackground)
                    {
                        if (changePictureRequest.Url != null)
                        {
                            hash = ChangePictureTask.GetHash(userPaths, changePictureRequest.Url).Result;
                        }
                        else if (changePictureRequest.BytesInBase64 != null)
                        {
                            var bytes = Convert.FromBase64String(changePictureRequest.BytesInBase64);
                            hash = ChangePictureTask.GetHash(userPaths, bytes);
                        }
                    }

                    using (var repository = new Repository(userPaths))
                    {
                        ChangePictureTask.ChangePictureHash(repository, changePictureRequest.ItemId, hash, changePictureRequest.PictureType);
                        if (changePictureRequest.ApplyToChildren)
                        {
                            ChangePictureChildren(changePictureRequest.ItemId, repository, hash, changePictureRequest.PictureType);
                        }
                        
                        repository.SaveChanges();
                        changePictureResult.ButtonsToRefresh = RefreshHelper.GetButtonRefreshActionsForMenus(repository, new[] { changePictureRequest.ItemId }, changePictureRequest.CurrentActiveMenus);
                    }


                    changePictureResult.ErrorCode = ErrorCode.Success;
                    return changePictureResult;
                }
            }
            catch (Exception ex)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", ex);
                changePictureResult.ErrorCode = ErrorCode.Exception;
                return changePictureResult;
            }
        }

        private void ChangePictureChildren(Guid parent, Repository repository, string hash, PictureType pictureType)
        {
            var children = repository.ItemRepository.GetUnorderedChilds(parent);
            if (children == null)
                return;

            foreach (Guid item in children)
            {
                ChangePictureTask.ChangePictureHash(repository, item, hash, pictureType);
            }
        }

        /// <summary>
        /// Recherche un média par son ID ou par son titre
        /// </summary>
        /// <returns></returns>
        public async Task<ScrapSearchResult> Any(ScrapSearchRequest scrapSearchRequest)
        {
            try
            {
                var errorCode = ApiKeyHelper.CheckApiKey(scrapSearchRequest.ApiKey, ApiKeys.Unity);
                if (errorCode != ErrorCode.Success)
                    return new ScrapSearchResult { ErrorCode = errorCode };

                var userPaths = new UserPaths(scrapSearchRequest.AuthKey, scrapSearchRequest.Collection);
                var task = new ScrapSearchTask(userPaths, scrapSearchRequest.ItemType, scrapSearchRequest.ById, scrapSearchRequest.ByTitle);
                
                var result = await task.Execute();

                //Cast en un tableau de searchEntity
                var searchEntities = new List<SearchEntity>();
                foreach (var resultEntity in result)
                {
                    var temp = new SearchEntity { Title = resultEntity.Title, Id = resultEntity.Id, Poster = resultEntity.Poster, Year = resultEntity.Year};
                    searchEntities.Add(temp);
                }

                return new ScrapSearchResult { ErrorCode = ErrorCode.Success, SearchEntities = searchEntities.ToArray() };
            }
            catch (Exception ex)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", ex);
                return new ScrapSearchResult { ErrorCode = ErrorCode.Exception };
            }
        }

        /// <summary>
        /// Récupère le nom et le chemin du fichier depuis son id
        /// </summary>
        /// <param name="subtitleRequest"></param>
        /// <returns></returns>
        public SubtitleResult Any(SubtitleRequest subtitleRequest)
        {
            var subtitleResult = new SubtitleResult();

            try
            {
                subtitleResult.ErrorCode = ApiKeyHelper.CheckApiKey(subtitleRequest.ApiKey, ApiKeys.Unity);
                if (subtitleResult.ErrorCode != ErrorCode.Success)
                    return subtitleResult;
                var userPaths = new UserPaths(subtitleRequest.AuthKey, subtitleRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    var video = repository.VideoRepository.GetVideo(subtitleRequest.ItemId);

                    subtitleResult.Hash = video.Hash;
                    subtitleResult.Path = video.Path;

                    if (subtitleRequest.ItemType == ItemType.TVShowEpisode)
                    {
                        subtitleResult.Name = repository.ItemRepository.GetTvShowNameFromEpisode(subtitleRequest.ItemId);
                        subtitleResult.Position = repository.ItemRepository.GetItem(subtitleRequest.ItemId).Position;
                    }

                    if (subtitleRequest.ItemType == ItemType.Movie)
                        subtitleResult.Name = repository.ItemRepository.GetItem(subtitleRequest.ItemId).Title;

                    subtitleResult.ErrorCode = ErrorCode.Success;
                }

            }
            catch (Exception ex)
            {
                var log = ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>();
                log.Error("Unexpected Error", ex);
                subtitleResult.ErrorCode = ErrorCode.Exception;
            }
            return subtitleResult;
        }
        
        /// <summary>
        /// Récupère l'épisode suivant d'un épisode depuis son id
        /// </summary>
        /// <param name="nextEpisodeRequest"></param>
        /// <returns></returns>
        public NextEpisodeResult Any(NextEpisodeRequest nextEpisodeRequest)
        {
            var nextEpisodeResult = new NextEpisodeResult();
            var listTagInformation = new List<string>();

            try
            {
                nextEpisodeResult.ErrorCode = ApiKeyHelper.CheckApiKey(nextEpisodeRequest.ApiKey, ApiKeys.Unity);
                if (nextEpisodeResult.ErrorCode != ErrorCode.Success)
                    return nextEpisodeResult;
                var userPaths = new UserPaths(nextEpisodeRequest.AuthKey, nextEpisodeRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    var item = repository.ItemRepository.GetItem(nextEpisodeRequest.CurentEpisodeId);
                    if (item == null)
                    {
                        nextEpisodeResult.ErrorCode = ErrorCode.ItemNotFound;
                        return nextEpisodeResult;
                    }

                    listTagInformation.Add($"Episode id : {nextEpisodeRequest?.CurentEpisodeId}");
                    listTagInformation.Add($"item id : {item?.Id} Title : {item?.Title} Type : {item?.Type}");

                    //Check si l'item est bien un episode
                    if (item.Type != ModelItemType.TVShowEpisode)
                    {
                        nextEpisodeResult.ErrorCode = ErrorCode.IsNotAnEpisode;
                        return nextEpisodeResult;
                    }

                    var nextEpisodeGuid = repository.ItemRepository.GetNextEpisodeId(item);

                    listTagInformation.Add($"Episode suivant Guid : {nextEpisodeGuid.ToString()}");

                    if (nextEpisodeGuid == Guid.Empty)
                    {
                        nextEpisodeResult.ErrorCode = ErrorCode.ItemNotFound;
                        return nextEpisodeResult;
                    }

                    var itemQueryable = repository.MenuRepository.Queryable(new ItemIdFilter(nextEpisodeGuid), repository.Entities.Items);

                    listTagInformation.Add($"Bouton récupéré ?: {itemQueryable != null}");

                    nextEpisodeResult.NextEpisode = itemQueryable.Select(MenuRequestHandler.InitButtonFromItemEx).FirstOrDefault();

                    listTagInformation.Add($"Next épisode ?: {nextEpisodeResult.NextEpisode?.Text}");
                    if (nextEpisodeResult.NextEpisode == null)
                        nextEpisodeResult.ErrorCode = ErrorCode.ItemNotFound;
                }

            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.ServerError, nextEpisodeRequest?.AuthKey.ToString(), nextEpisodeRequest?.Collection, ex, listTagInformation);
                nextEpisodeResult.ErrorCode = ErrorCode.Exception;
            }
            return nextEpisodeResult;
        }
        #endregion
    }
}
