using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Practices.ServiceLocation;

using ServiceStack.Logging;

using ServiceStack;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.Api.Handlers;
using Renvetec.BusinessLayer;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.AnimatedBackgrounds;
using Renvetec.BusinessLayer.Collections;
using Renvetec.BusinessLayer.Soundtracks;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.Common;
using Renvetec.Common.Const;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using Renvetec.Plugin.TMDB;
using Renvetec.Security;

namespace Renvetec.Api
    {
    public partial class RenvetecService : Service, IRenvetecService
        {
        #region Api

        public MediaListResult Any(MediaListRequest mediaListRequest)
            {
            MediaListResult result = new MediaListResult();
            try
                {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(mediaListRequest.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var userPath = new UserPaths(mediaListRequest.AuthKey, mediaListRequest.Collection);

                using (var repository = new Repository(userPath))
                    result.Medias =
                        repository.Entities.Videos.OrderBy(k => k.Id)
                            .Skip(mediaListRequest.StartIndex)
                            .Take(100)
                            .SelectMany(video => repository.Entities.Items,
                                (video, item) => new
                                    {
                                        video, item
                                    })
                            .Where(h => h.item.Id == h.video.Id)
                            .Select(h => new MediaToCheck
                                         {
                                             Id = h.video.Id,
                                             Path = h.video.Path,
                                             IsDisabled = h.item.IsDisabled,
                                         })
                            .ToArray();
                }
            catch (Exception exception)
                {
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                result.ErrorCode = ErrorCode.Unknown;
                }

            return result;
            }

        public DefaultExcludeArticleResult Any(DefaultExcludeArticleRequest ArticleRequest)
            {
            DefaultExcludeArticleResult result = new DefaultExcludeArticleResult();
            try
                {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(ArticleRequest.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var userPath = new UserPaths(ArticleRequest.AuthKey, ArticleRequest.Collection);


                using (var repository = new Repository(userPath))
                    {
                    string langue = repository.SettingsRepository.GetDictValue(DatabaseParameters.Language);
                    result.DefaultValue = (DefaultArticlesFilter.GetDefaultArticlesFiltersForLanguage(langue));
                    }
                }
            catch (Exception exception)
                {
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                result.ErrorCode = ErrorCode.Unknown;
                }

            return result;
            }

        public DeleteItemFromNextModuleResult Any(DeleteItemFromNextModuleRequest deleteFromNextRequest)
            {
            DeleteItemFromNextModuleResult result = new DeleteItemFromNextModuleResult();

            try
                {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(deleteFromNextRequest.ApiKey, ApiKeys.Unity, ApiKeys.LocalServer);

                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var userPath = new UserPaths(deleteFromNextRequest.AuthKey, deleteFromNextRequest.Collection);

                using (var repository = new Repository(userPath))
                    {
                    repository.ItemRepository.DeleteFromNextModule(deleteFromNextRequest.Id);
                    repository.SaveChanges();
                    }

                result.ErrorCode = ErrorCode.Success;
                return result;
                }
            catch (Exception exception)
                {
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                }
            result.ErrorCode = ErrorCode.Unknown;
            return result;
            }

        public async Task<AddSoundtrackToItemResult> Any(AddSoundtrackToItemRequest addSoundtrackToItemRequest)
            {
            AddSoundtrackToItemResult result = new AddSoundtrackToItemResult();
            try
                {
                var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();
                using (taskManager.Create("AddSoundtrackToItem", addSoundtrackToItemRequest.AuthKey,
                    addSoundtrackToItemRequest.Collection))
                    {
                    result.ErrorCode = ApiKeyHelper.CheckApiKey(addSoundtrackToItemRequest.ApiKey, ApiKeys.Unity);
                    if (result.ErrorCode != ErrorCode.Success)
                        return result;

                    return await SoundtrackHelper.AddSoundtrackToItem(addSoundtrackToItemRequest, result);
                    }
                }
            catch (Exception exception)
                {
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error in : ", exception);
                result.ErrorCode = ErrorCode.Unknown;
                return result;
                }
            }

        public GetMediaCsvResult Any(GetMediaCsvRequest getMediaCsvRequest)
            {
            GetMediaCsvResult csvResult = new GetMediaCsvResult();
            try
                {
                var mediaRequestHandler = new MediaRequestHandler();
                csvResult = mediaRequestHandler.GenerateCsv(getMediaCsvRequest);
                }
            catch (Exception exception)
                {
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                csvResult.ErrorCode = ErrorCode.Unknown;
                }
            return csvResult;
            }

        public SendCsvCollectionResult Any(SendCsvCollectionRequest sendCsvCollectionRequest)
            {
            var result = new SendCsvCollectionResult() {ErrorCode = ErrorCode.Success};
            try
                {
                var userPaths = new UserPaths(sendCsvCollectionRequest.AuthKey, sendCsvCollectionRequest.Collection);

                using (var repository = new Repository(userPaths))
                    {
                    string csv = repository.ItemRepository.GenerateCsv();
                    var renvetecClient = new RenvetecClient();
                    var csvCollectionRequest = new CsvCollectionRequest()
                                               {
                                                   ApiKey = sendCsvCollectionRequest.ApiKey,
                                                   AuthKey = sendCsvCollectionRequest.AuthKey,
                                                   Collection = sendCsvCollectionRequest.Collection,
                                                   Attachment = csv,
                                               };
                    result.ErrorCode = renvetecClient.SendCsvCollection(csvCollectionRequest).ErrorCode;
                    }
                }
            catch (Exception exception)
                {
                result.ErrorCode = ErrorCode.Unknown;
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                }
            return result;
            }

        public GetMediaTitlesResult Any(GetMediaTitlesRequest getMediaTitlesRequest)
            {
            GetMediaTitlesResult titlesResult = new GetMediaTitlesResult();
            try
                {
                var mediaRequestHandler = new MediaRequestHandler();
                titlesResult = mediaRequestHandler.GetTitles(getMediaTitlesRequest);
                }
            catch (Exception exception)
                {
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                titlesResult.ErrorCode = ErrorCode.Unknown;
                }
            return titlesResult;
            }

        public GetSoundtrackResult Any(GetSoundtrackRequest getSoundtrackRequest)
            {
            GetSoundtrackResult result = new GetSoundtrackResult();
            try
                {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(getSoundtrackRequest.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                return SoundtrackHelper.GetSoundtrackFromServerOrCloud(getSoundtrackRequest);
                }
            catch (Exception exception)
                {
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                result.ErrorCode = ErrorCode.Unknown;
                return result;
                }
            }

        public async Task<GetUpdatedSoundtrackResult> Any(GetUpdatedSoundtrackRequest getNewSoundtrack)
            {
            GetUpdatedSoundtrackResult result = new GetUpdatedSoundtrackResult();

            try
                {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(getNewSoundtrack.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var userPaths = new UserPaths(getNewSoundtrack.AuthKey, getNewSoundtrack.Collection);

                using (var repository = new Repository(userPaths))
                    return await SoundtrackHelper.UpdateDefaultSoundtrackIfExist(getNewSoundtrack, repository);
                }
            catch (Exception exception)
                {
                LogFormater.LogMessage(LogType.Error, getNewSoundtrack.AuthKey.ToString(),
                    getNewSoundtrack.Collection.ToString(), exception, new List<string>
                                                                       {
                                                                           "GetUpdatedSoundtrackRequest",
                                                                           "ButtonID=" + getNewSoundtrack.ButtonGuid
                                                                       });
                result.ErrorCode = ErrorCode.Unknown;
                return result;
                }
            }

        public DeletePersonalSoundtrackResult Any(DeletePersonalSoundtrackRequest deleteSoundtrackRequest)
            {
            DeletePersonalSoundtrackResult result = new DeletePersonalSoundtrackResult();

            try
                {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(deleteSoundtrackRequest.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                return SoundtrackHelper.DeletePersonnalSoundtrack(deleteSoundtrackRequest);
                }
            catch (Exception exception)
                {
                LogFormater.LogMessage(LogType.Error, deleteSoundtrackRequest.AuthKey.ToString(),
                    deleteSoundtrackRequest.Collection.ToString(), exception, new List<string>
                                                                              {
                                                                                  "DeletePersonalSoundtrackRequest",
                                                                                  "SoundtrackId=" +
                                                                                  deleteSoundtrackRequest.SoundtrackId
                                                                              });
                result.ErrorCode = ErrorCode.Unknown;
                return result;
                }
            }

        public async Task<TVShowEpisodesResult> Any(TVShowEpisodesRequest tvShowEpisodesRequest)
            {
            var result = new TVShowEpisodesResult() {ErrorCode = ErrorCode.Unknown};
            try
                {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(tvShowEpisodesRequest.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var scraper = new TmdbScraper();

                result.Episodes =
                    await scraper.GetTVShowEpisodes(tvShowEpisodesRequest.ScrapperId, tvShowEpisodesRequest.Language);
                }
            catch (Exception exception)
                {
                LogFormater.LogMessage(LogType.Error, tvShowEpisodesRequest.AuthKey.ToString(), "", exception,
                    new List<string>() {"Erreur TVShowEpisodesRequest", "ScraperId=" + tvShowEpisodesRequest.ScrapperId});
                result.ErrorCode = ErrorCode.Unknown;
                return result;
                }
            return result;
            }

        public GetStatisticsCollectionResult Any(GetStatisticsCollectionRequest getStatisticsCollectionRequest)
            {
            GetStatisticsCollectionResult result = new GetStatisticsCollectionResult();

            try
                {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(getStatisticsCollectionRequest.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                result = CollectionsStatsHelper.GetListStatistics(getStatisticsCollectionRequest.AuthKey,
                    getStatisticsCollectionRequest.Collection);
                return result;
                }
            catch (Exception exception)
                {
                LogFormater.LogMessage(LogType.Error, getStatisticsCollectionRequest.AuthKey.ToString(),
                    getStatisticsCollectionRequest.Collection.ToString(), exception,
                    new List<string>() {"Erreur GetStatisticsCollectionRequest"});
                result.ErrorCode = ErrorCode.Unknown;
                return result;
                }
            }

#if RENVETEC_DUPLICATE_ENDPOINTS // the fuller copy of this endpoint is built (README)
        public async Task<CancelScasTaskResult> Any(CancelScasTaskRequest request)
            {
            CancelScasTaskResult result = new CancelScasTaskResult();
            try
                {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(request.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();
                taskManager.Canceled = true;

                LogFormater.LogMessage(LogType.Debug, request.AuthKey.ToString(), request.Collection.ToString(),
                    "CancelScasTaskRequest", new List<string>() {"Debug"});
                result.ErrorCode = ErrorCode.Success;
                return result;
                }
            catch (Exception exception)
                {
                LogFormater.LogMessage(LogType.Error, request.AuthKey.ToString(), request.Collection.ToString(),
                    exception, new List<string>() {"Unexpected Error in : ", "CancelScasTaskRequest"});
                result.ErrorCode = ErrorCode.Unknown;
                return result;
                }
            }
#endif

#if RENVETEC_DUPLICATE_ENDPOINTS // the fuller copy of this endpoint is built (README)
        public async Task<ServerAttributionResult> Any(ServerAttributionRequest request)
            {
            var result = new ServerAttributionResult {ErrorCode = ErrorCode.Unknown};
            try
                {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(request.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;
                }
            catch (Exception ex)
                {
                throw;
                }

            return await ServerAttributionHelper.ServerAttribution(request);
            }
#endif

#if RENVETEC_DUPLICATE_ENDPOINTS // the fuller copy of this endpoint is built (README)
        public async Task<TitleByItemIdResult> Any(TitleByItemIdRequest request)
            {
            TitleByItemIdResult result = new TitleByItemIdResult();
            try
                {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(request.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                return new TitleProvider().GetTitleToDisplay(request.ItemId, request.RequestedAuthKey,
                    request.RequestedCollection);
                }
            catch (Exception exception)
                {
                LogFormater.LogMessage(LogType.Error, request.AuthKey.ToString(), request.Collection.ToString(),
                    exception, new List<string>() {"Unexpected Error in : ", "TitleByItemIdRequest"});
                result.ErrorCode = ErrorCode.Unknown;
                return result;
                }
            }
#endif

        #endregion

        #region Animated Background

        public async Task<GetAnimatedBackgroundInfoResult> Any(GetAnimatedBackgroundInfoRequest getUpdatedAnimatedBackground)
            {
            GetAnimatedBackgroundInfoResult result = new GetAnimatedBackgroundInfoResult();
            try
                {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(getUpdatedAnimatedBackground.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                var userPaths = new UserPaths(getUpdatedAnimatedBackground.AuthKey, getUpdatedAnimatedBackground.Collection);

                using (var repository = new Repository(userPaths))
                    return await AnimatedBackgroundHelper.GetAnimatedBackgroundInfo(getUpdatedAnimatedBackground, repository);
                }
            catch (Exception exception)
                {
                LogFormater.LogMessage(LogType.Error, getUpdatedAnimatedBackground.AuthKey.ToString(),
                    getUpdatedAnimatedBackground.Collection.ToString(), exception, new List<string>
                                                                       {
                                                                           "GetUpdatedAnimatedBackgroundRequest",
                                                                           "ButtonID=" + getUpdatedAnimatedBackground.ButtonGuid
                                                                       });
                result.ErrorCode = ErrorCode.Unknown;
                return result;
                }
            }

        public async Task<GetAnimatedBackgroundResult> Any(GetAnimatedBackgroundRequest getAnimatedBackgroundRequest)
            {
            GetAnimatedBackgroundResult result = new GetAnimatedBackgroundResult();
            try
                {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(getAnimatedBackgroundRequest.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Success)
                    return result;

                return await AnimatedBackgroundHelper.GetAnimatedBackgroundFromServerOrCloud(getAnimatedBackgroundRequest);

                }
            catch (Exception exception)
                {
                LogFormater.LogMessage(LogType.Error, getAnimatedBackgroundRequest.AuthKey.ToString(),
                    getAnimatedBackgroundRequest.Collection.ToString(), exception,
                    new List<string>() { "GetAnimatedBackgroundRequest" });
                result.ErrorCode = ErrorCode.Unknown;
                return result;
                }
            }

#if RENVETEC_DUPLICATE_ENDPOINTS // the fuller copy of this endpoint is built (README)
        public async Task<SetIsAnimatedBackgroundEnabledResult> Any(SetIsAnimatedBackgroundEnabledRequest setIsAnimatedBackgroundEnabledRequest)
            {
            SetIsAnimatedBackgroundEnabledResult result = new SetIsAnimatedBackgroundEnabledResult();

            result.ErrorCode = ErrorCode.Unknown;
            return result;
            }
#endif

        #endregion
        }
    }
