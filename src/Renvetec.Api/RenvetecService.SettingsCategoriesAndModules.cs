/*
 * Serves the settings, shared-folder, task-list, category, menu, media and module endpoints of
 * RenvetecService as ServiceStack Any overloads, one per request type. Each endpoint first checks
 * the request's ApiKey with ApiKeyHelper.CheckApiKey and returns at once with that code unless it
 * is ErrorCode.None. After that it either works on a per-user Repository opened from
 * UserPaths(AuthKey, Collection), or hands the request to a category, menu, media or module
 * handler. Failures inside each method's try block are logged and reported as ErrorCode.Unknown
 * rather than thrown to the caller. Reading settings also joins the stored email with licence data
 * through GetLicenceAsync to fill the purchase list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using ServiceStack;
using ServiceStack.Logging;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.Api.Handlers;
using Renvetec.BusinessLayer;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.Common;
using Renvetec.Common.Cloud;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Security.Licence;
namespace Renvetec.Api
{
    public partial class RenvetecService : Service, IRenvetecService
    {
        /// <summary>
        /// Builds a LicenceManager for a user from the licence returned by the ISecurityHelper
        /// resolved through ServiceLocator. The request always identifies itself with the
        /// LocalServer API key, whichever client called the endpoint. Any exception from resolving
        /// the helper, from the lookup or from Load is logged and swallowed. The caller therefore
        /// always gets a LicenceManager object, and Load may or may not have completed on it.
        /// </summary>
        private async Task<LicenceManager> GetLicenceAsync(Guid authKey, string email)
        {
            // Created before the try block so that a manager can still be returned when the
            // licence lookup fails.
            LicenceManager licenceManager = new LicenceManager();

            try
            {
                LicenceRequest licenceRequest = new LicenceRequest
                {
                    AuthKey = authKey,
                    ApiKey = ApiKeys.LocalServer,
                    Email = email
                };

                // Resolved on each call rather than held in a field, so whatever ISecurityHelper
                // the container provides at that moment is used.
                var securityHelper = ServiceLocator.Current.GetInstance<ISecurityHelper>();
                var licenceResult = await securityHelper.GetLicenceAsync(licenceRequest);

                // The email is passed along with the licence, so the manager is loaded for that
                // specific user. In the settings read path this email comes from the stored
                // settings.
                licenceManager.Load(licenceResult.Licence, email);
            }
            catch (Exception ex)
            {
                // The logger is resolved only when the catch block runs, so a failed lookup costs
                // one container lookup plus the log write.
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unable to load licence file", ex);
            }

            // Reached on both paths. On failure, callers such as the settings read cannot tell a
            // missing licence from a failed lookup, except through the logged error.
            return licenceManager;
        }

        /// <summary>
        /// Writes a whole settings object for one user and collection into that user's repository.
        /// Callers may present either the CloudServer or the Unity API key, while the read endpoint
        /// accepts only Unity. Value-type settings are always written. Some string settings are
        /// written only when non-null, so sending null keeps the stored value, while others are
        /// written even when null. Folders are replaced as a set, and one SaveChanges call ends the
        /// writes.
        /// </summary>
        public SetSettingsResult Any(SetSettingsRequest setSettingsRequest)
        {
            SetSettingsResult setSettingsResult = new SetSettingsResult();
            try
            {
                // Runs before the API key check, so paths are normalized even on requests that are
                // later rejected. If Folders is null, or a folder's Path is null, this throws and
                // the catch block reports ErrorCode.Unknown. With the parameterless Normalize, an
                // "e" followed by a combining acute accent (two chars) becomes the single
                // precomposed "é", so identical paths typed on different systems compare equal.
                foreach (Renvetec.Api.Common.Folder folder in setSettingsRequest.Settings.Folders)
                {
                    folder.Path = folder.Path.Normalize();
                } //get rid of the "decomposed" normalized forms of diacritic characters

                // Passing both CloudServer and Unity lets either kind of client save settings. Any
                // code other than None is returned unchanged, and nothing is written.
                setSettingsResult.ErrorCode = ApiKeyHelper.CheckApiKey(setSettingsRequest.ApiKey, ApiKeys.CloudServer, ApiKeys.Unity);
                if (setSettingsResult.ErrorCode != ErrorCode.None)
                {
                    return setSettingsResult;
                }

                // AuthKey and Collection together select the store that receives the settings. The
                // using block disposes the repository even when a write throws.
                UserPaths userPaths = new UserPaths(setSettingsRequest.AuthKey, setSettingsRequest.Collection);
                using (Repository repository = new Repository(userPaths))
                {
                    // Language, InterfaceLanguage, Theme, the four scraper names and
                    // MarkPreviousEpisodes are guarded by null checks. A client that leaves them
                    // null keeps the stored values instead of clearing them.
                    if (setSettingsRequest.Settings.Language != null)
                    {
                        repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.Language, setSettingsRequest.Settings.Language);
                    }

                    if (setSettingsRequest.Settings.InterfaceLanguage != null)
                    {
                        repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.InterfaceLanguage, setSettingsRequest.Settings.InterfaceLanguage);
                    }

                    if (setSettingsRequest.Settings.Theme != null)
                    {
                        repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.Theme, setSettingsRequest.Settings.Theme);
                    } 

                    // Recents is stored under the DurationRecentsDays key. The read endpoint
                    // returns the same number as settings.Recents, so the two names refer to one
                    // stored value.
                    repository.SettingsRepository.SetDictValue<int>(DatabaseParameters.DurationRecentsDays, setSettingsRequest.Settings.Recents);

                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.WatchFoldersChanges, setSettingsRequest.Settings.WatchFoldersChanges);

                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.HeaderOnMovie, setSettingsRequest.Settings.HeaderOnMovie);
                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.HasAReflection, setSettingsRequest.Settings.HasAReflection);
                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.IsNewAllModuleActivated, setSettingsRequest.Settings.IsNewAllModuleActivated);

                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.ScanAtLauch, setSettingsRequest.Settings.ScanAtLauch);
                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.AutoScan, setSettingsRequest.Settings.AutoScan);
                    repository.SettingsRepository.SetDictValue<int>(DatabaseParameters.AutoScanTimeSpan, setSettingsRequest.Settings.AutoScanTimeSpan);
                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.AddToSagaOnScrap, setSettingsRequest.Settings.AddToSagaOnScrap);
                    // Unlike the guarded strings above, ParentalControlCode is written even when
                    // null. The same holds for ExcludedWords, ArticlesFilters, StreamQuality,
                    // SoundVolume, the subtitle languages, MainMenuVariation and
                    // BluRayMenuLaunchBehaviour. A request that omits any of them overwrites the
                    // stored value with null.
                    repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.ParentalControlCode, setSettingsRequest.Settings.ParentalControlCode);

                    // The four scraper choices are checked one at a time. Sending only
                    // MovieInfoScraper therefore updates that one and leaves the other three as
                    // stored.
                    if (setSettingsRequest.Settings.MovieInfoScraper != null)
                    {
                        repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.MovieInfoScraper, setSettingsRequest.Settings.MovieInfoScraper);
                    } 
                    
                    if (setSettingsRequest.Settings.MoviePictureScraper != null)
                    {
                        repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.MoviePictureScraper, setSettingsRequest.Settings.MoviePictureScraper);
                    }

                    if (setSettingsRequest.Settings.TvShowInfoScraper != null)
                    {
                        repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.TvShowInfoScraper, setSettingsRequest.Settings.TvShowInfoScraper);
                    } 
                    
                    if (setSettingsRequest.Settings.TvShowPictureScraper != null)
                    {
                        repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.TvShowPictureScraper, setSettingsRequest.Settings.TvShowPictureScraper);
                    }

                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.IsExcludeAtFirstFind, setSettingsRequest.Settings.IsExcludeAtFirstFind); 
                    // ExcludedWords and ArticlesFilters are stored as single strings. Any
                    // splitting into words or articles happens wherever these keys are read.
                    repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.ExcludedWords, setSettingsRequest.Settings.ExcludedWords);

                    // The request field ArticlesFilters is stored under the ArticleFilter key.
                    repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.ArticleFilter, setSettingsRequest.Settings.ArticlesFilters);

                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.IsVariableStream, setSettingsRequest.Settings.IsVariableStream);
                    repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.StreamQuality, setSettingsRequest.Settings.StreamQuality);

                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.AutoTagAllowedForChildrenInGroups, setSettingsRequest.Settings.AutoTagAllowedForChildrenInGroups);

                    if (setSettingsRequest.Settings.MarkPreviousEpisodes != null)
                    {
                        repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.MarkPreviousEpisodes, setSettingsRequest.Settings.MarkPreviousEpisodes);
                    }
                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.SeenStateAuto, setSettingsRequest.Settings.SeenStateAuto);

                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.NextEpisode, setSettingsRequest.Settings.NextEpisode);

                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.SoundOnPoster, setSettingsRequest.Settings.SoundOnPoster);
                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.SoundOnSynopsis, setSettingsRequest.Settings.SoundOnSynopsis);
                    repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.SoundVolume, setSettingsRequest.Settings.SoundVolume);
                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.SountrackIconVisible, setSettingsRequest.Settings.SountrackIconVisible);
                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.SoundtrackTos, setSettingsRequest.Settings.SoundtrackTos);

                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.RenameFileOnNasWhenScan, setSettingsRequest.Settings.RenameFileOnNasWhenScan);

                    repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.SubtitlePrimaryLanguage, setSettingsRequest.Settings.SubtitlePrimaryLanguage);
                    repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.SubtitleSecondaryLanguage, setSettingsRequest.Settings.SubtitleSecondaryLanguage);

                    // Replaces the stored folders with the request's list, each given a new Guid.
                    // The ids of a folder therefore change on every save, and the read endpoint
                    // does not return them to clients. The client's UserCryptedPassword is stored
                    // as UserPassword exactly as sent, and the folder type is converted between
                    // the API and model FolderType enums with To<>. Paths have already been
                    // normalized by the loop at the top.
                    repository.SettingsRepository.SetFolders(setSettingsRequest.Settings.Folders.Select(k => new Renvetec.Models.Folder
                    {
                        Id = Guid.NewGuid(),
                        Path = k.Path,
                        Type = k.Type.To<Renvetec.Models.Common.FolderType>(),
                        Host = k.Host,
                        Domain = k.Domain,
                        UserName = k.UserName,
                        UserPassword = k.UserCryptedPassword,
                        StorageId = k.StorageId,
                        VolumeLabel = k.VolumeLabel,
                    }).ToArray());

                    repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.MainMenuVariation, setSettingsRequest.Settings.MainMenuVariation);

                    repository.SettingsRepository.SetDictValue<string>(DatabaseParameters.BluRayMenuLaunchBehaviour, setSettingsRequest.Settings.BluRayMenuLaunchBehaviour);
                    repository.SettingsRepository.SetDictValue<int>(DatabaseParameters.TimeBetweenEpisodes, setSettingsRequest.Settings.TimeBetweenEpisodes);

                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.IsRenameAsked, setSettingsRequest.Settings.IsRenameAsked);

                    repository.SettingsRepository.SetDictValue<bool>(DatabaseParameters.IsAnimatedBackgroundEnabledByDefault, setSettingsRequest.Settings.IsAnimatedBackgroundEnabledByDefault);

                    // Reached only if every write above returned without throwing. An exception
                    // skips this call and goes to the catch block, which reports
                    // ErrorCode.Unknown.
                    repository.SaveChanges();
                }
            }
            catch (Exception exception)
            {
                // This one handler covers null Settings or Folders, conversion failures and
                // repository errors alike. All of them reach the caller only as ErrorCode.Unknown.
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                setSettingsResult.ErrorCode = ErrorCode.Unknown;
            }
            return setSettingsResult;
        }

        /// <summary>
        /// Reads one user's stored settings and folders and adds the products from that user's
        /// licence. Only the Unity API key is accepted. The licence is looked up after the
        /// repository has been disposed, using the email that was just read from storage. Settings
        /// saved through SetSettingsRequest do not include Email, so the email used here is one
        /// stored by some other path.
        /// </summary>
        public async Task<SettingsResult> Any(SettingsRequest settingsRequest)
        {
            SettingsResult settingsResult = new SettingsResult();

            try
            {
                // Unlike SetSettings, this check accepts only the Unity key, so a CloudServer
                // caller can save settings but not read them here.
                settingsResult.ErrorCode = ApiKeyHelper.CheckApiKey(settingsRequest.ApiKey, ApiKeys.Unity);
                if (settingsResult.ErrorCode != ErrorCode.None)
                {
                    return settingsResult;
                }

                UserPaths userPaths = new UserPaths(settingsRequest.AuthKey, settingsRequest.Collection);
                using (Repository repository = new Repository(userPaths))
                {
                    // Maps stored folders back to the API shape. Id is dropped, and UserPassword
                    // is returned as UserCryptedPassword, the reverse of the mapping in
                    // SetSettings.
                    Renvetec.Api.Common.Folder[] folders = repository.SettingsRepository.GetFolders().Select(folder => new Api.Common.Folder
                    {
                        Type = folder.Type.To<Api.Common.FolderType>(),
                        Path = folder.Path,
                        Host = folder.Host,
                        Domain = folder.Domain,
                        UserName = folder.UserName,
                        UserCryptedPassword = folder.UserPassword,
                        StorageId = folder.StorageId,
                        VolumeLabel = folder.VolumeLabel
                    }).ToArray();

                    // Gets all scalar settings at once. The object initializer below copies them
                    // one by one, and a field left out of that list is simply not returned to
                    // clients.
                    Renvetec.DataAccessLayer.DataAccessObjects.Settings settings = repository.SettingsRepository.GetSettings();

                    settingsResult.Settings = new Api.Common.Settings
                    {
                        Theme = settings.Theme,
                        Language = settings.Language,
                        InterfaceLanguage = settings.InterfaceLanguage,

                        Recents = settings.Recents,

                        Folders = folders,
                        WatchFoldersChanges = settings.WatchFoldersChanges,

                        ScanAtLauch = settings.ScanAtLauch,

                        HasAReflection = settings.HasAReflection,
                        HeaderOnMovie = settings.HeaderOnMovie,

                        AutoScan = settings.AutoScan,
                        AutoScanTimeSpan = settings.AutoScanTimeSpan,

                        MovieInfoScraper = settings.MovieInfoScraper,
                        MoviePictureScraper = settings.MoviePictureScraper,
                        TvShowInfoScraper = settings.TvShowInfoScraper,
                        TvShowPictureScraper = settings.TvShowPictureScraper,
                        ExcludedWords = settings.ExcludedWords,
                        IsExcludeAtFirstFind = settings.IsExcludeAtFirstFind,
                        Email = settings.Email,
                        AddToSagaOnScrap = settings.AddToSagaOnScrap,

                        IsVariableStream = settings.IsVariableStream,
                        StreamQuality = settings.StreamQuality,
                        ParentalControlCode = settings.ParentalControlCode,
                        AutoTagAllowedForChildrenInGroups = settings.AutoTagAllowedForChildrenInGroups,

                        MarkPreviousEpisodes = settings.MarkPreviousEpisodes,
                        SeenStateAuto = settings.SeenStateAuto,

                        ArticlesFilters = settings.ArticlesFilters,

                        NextEpisode = settings.NextEpisode,

                        MainMenuVariation = settings.MainMenuVariation,

                        SoundOnPoster = settings.SoundOnPoster,
                        SoundOnSynopsis = settings.SoundOnSynopsis,
                        SoundVolume = settings.SoundVolume,
                        SountrackIconVisible = settings.SountrackIconVisible,

                        BluRayMenuLaunchBehaviour = settings.BluRayMenuLaunchBehaviour,

                        SoundtrackTos = settings.SoundtrackTos,
                        RenameFileOnNasWhenScan = settings.RenameFileOnNasWhenScan,

                        SubtitlePrimaryLanguage = settings.SubtitlePrimaryLanguage,
                        SubtitleSecondaryLanguage = settings.SubtitleSecondaryLanguage,

                        TimeBetweenEpisodes = settings.TimeBetweenEpisodes,

                        IsNewAllModuleActivated = settings.IsNewAllModuleActivated,
                        IsRenameAsked = settings.IsRenameAsked,

                        IsAnimatedBackgroundEnabledByDefault = settings.IsAnimatedBackgroundEnabledByDefault
                    };
                }

                // Runs after the using block has closed, so no repository is held open during the
                // licence lookup. GetLicenceAsync never throws: a failed lookup still yields a
                // manager, and the settings are still returned.
                LicenceManager licenceManager = await GetLicenceAsync(settingsRequest.AuthKey, settingsResult.Settings.Email);

                // PurchaseList is the only part of the result that comes from the licence rather
                // than the repository. If GetProducts throws, the catch block replaces the whole
                // response's ErrorCode with Unknown, even though the settings were already filled
                // in.
                settingsResult.Settings.PurchaseList = licenceManager.GetProducts().ToArray();

            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                // Any Settings already assigned stay on the result, but the caller sees
                // ErrorCode.Unknown.
                settingsResult.ErrorCode = ErrorCode.Unknown;
            }

            return settingsResult;
        }

        /// <summary>
        /// Asks NetworkRewriteUrlEngine to share the requested folder and returns the resulting UNC
        /// path and its host. On the STB runtime this returns FunctionNotSupported before the API
        /// key is even checked. A null path from the engine becomes ErrorCode.Unknown with no path
        /// or host set.
        /// </summary>
        public async Task<ShareFolderResult> Any(ShareFolderRequest shareFolderRequest)
        {
            ShareFolderResult shareFolderResult = new ShareFolderResult();

            try
            {
                // Runtime type is checked before the key, so an STB server answers
                // FunctionNotSupported even to callers with a wrong key.
                if (RenvetecController.ServerRuntimeType == Common.UdpMessage.ServerRuntimeType.STB)
                {
                    shareFolderResult.ErrorCode = Common.ErrorCode.FunctionNotSupported;
                    return shareFolderResult;
                }

                // Only the Unity key is accepted for sharing folders.
                shareFolderResult.ErrorCode = ApiKeyHelper.CheckApiKey(shareFolderRequest.ApiKey, ApiKeys.Unity);
                if (shareFolderResult.ErrorCode != ErrorCode.None)
                {
                    return shareFolderResult;
                }

                // A new engine is created for each request and bound to the requested folder.
                // Sharing work happens inside DoWorkShareFolder, which is awaited, so its
                // exceptions land in the catch block below.
                NetworkRewriteUrlEngine shareUrlEngine = new NetworkRewriteUrlEngine(shareFolderRequest.Folder);
                string uncPath = await shareUrlEngine.DoWorkShareFolder();
                // Null is the only failure signal looked at here. Any non-null string, even an
                // empty one, is treated as success and returned together with its host.
                if (uncPath != null)
                {
                    shareFolderResult.ErrorCode = Common.ErrorCode.None;
                    shareFolderResult.UncPath = uncPath;
                    shareFolderResult.Host = GetHost(uncPath);
                }
                else
                {
                    shareFolderResult.ErrorCode = Common.ErrorCode.Unknown;
                }

                return shareFolderResult;
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                shareFolderResult.ErrorCode = ErrorCode.Unknown;
                return shareFolderResult;
            }
        }

        /// <summary>
        /// Returns the first non-empty segment of a path, with either kind of slash accepted as a
        /// separator. For example, "\\\\nas\\movies" splits into ["nas", "movies"] and gives "nas",
        /// and "//nas/share" also gives "nas". Null input returns null.
        /// </summary>
        private string GetHost(string uncPath)
        {
            if (uncPath == null)
            {
                return null;
            }

            // RemoveEmptyEntries drops the empty pieces created by the leading double separator.
            // Without it, the first element of "\\\\nas\\movies" would be an empty string rather
            // than the host.
            string[] uncComponents = uncPath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);

            // An empty string, or one made only of slashes, gives an empty array, so
            // FirstOrDefault returns null.
            return uncComponents.FirstOrDefault();
        }

        /// <summary>
        /// Lists the background tasks of one user and collection, as held by the ITaskManager
        /// resolved from ServiceLocator. Each task is mapped to a TaskItemInfo with its progress
        /// values. Only the Unity API key is accepted.
        /// </summary>
        public TaskListResult Any(TaskListRequest taskListRequest)
        {
            TaskListResult taskListResult = new TaskListResult();
            try
            {
                taskListResult.ErrorCode = ApiKeyHelper.CheckApiKey(taskListRequest.ApiKey, ApiKeys.Unity);
                if (taskListResult.ErrorCode != ErrorCode.None)
                {
                    return taskListResult;
                }


                // The task manager lives in the container, not the repository, so task state is
                // shared across requests and read live on each call.
                ITaskManager taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();
                TaskItem[] allTaskItems = taskManager.GetTasks(taskListRequest.AuthKey, taskListRequest.Collection);
                // The task Type is exposed as the Id, so two tasks of the same type would show the
                // same Id. CurrentValue and MaxValue are copied unchanged as the progress pair,
                // and HasToStop is reported to clients as Canceled.
                taskListResult.TaskArrays = allTaskItems.Select(k => new TaskItemInfo
                {
                    Id = k.Type,
                    Info = k.Info,
                    ValueActuel = k.CurrentValue,
                    ValueMax = k.MaxValue,
                    Canceled = k.HasToStop

                }).ToArray();

                return taskListResult;
            }
            catch (Exception exception)
            {
                // This endpoint logs through LogFormater, not the ILog used elsewhere, so the auth
                // key and collection go with the error. If the request itself is null, the
                // null-conditional chain passes null for both instead of throwing again inside the
                // catch block.
                LogFormater.LogMessage(LogType.Error, taskListRequest?.AuthKey.ToString(), taskListRequest?.Collection, exception, new System.Collections.Generic.List<string> { "Erreur dans TaskListRequest"});

                taskListResult.ErrorCode = ErrorCode.Unknown;
                return taskListResult;
            }
        }
 
        /// <summary>
        /// Returns the categories linked to one media item. The result starts as ErrorCode.Unknown
        /// and is overwritten by the key check. On success the handler's own result object is
        /// returned in place of this local one.
        /// </summary>
        public ItemCategoriesResult Any(ItemCategoriesRequest mediaCategoriesRequest)
        {
            ItemCategoriesResult getCategoriesByMediaIdResult = new ItemCategoriesResult();
            // This preset is replaced by the CheckApiKey result on the next path, so it only stays
            // if the check itself throws, and the catch block sets Unknown again anyway.
            getCategoriesByMediaIdResult.ErrorCode = ErrorCode.Unknown;

            CategoriesRequestHandler categoryRequestHandler = new CategoriesRequestHandler();

            try
            {
                getCategoriesByMediaIdResult.ErrorCode = ApiKeyHelper.CheckApiKey(mediaCategoriesRequest.ApiKey, ApiKeys.Unity);
                if (getCategoriesByMediaIdResult.ErrorCode != ErrorCode.None)
                {
                    return getCategoriesByMediaIdResult;
                }

                // The handler receives the whole request, so identity fields such as AuthKey are
                // read from it there.
                return categoryRequestHandler.GetAssociatedCategoriesFromMedia(mediaCategoriesRequest);
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                getCategoriesByMediaIdResult.ErrorCode = ErrorCode.Unknown;
                return getCategoriesByMediaIdResult;
            }
        }

        /// <summary>
        /// Lists categories through CategoriesRequestHandler.Get. The local result is used only for
        /// a rejected key or an exception; otherwise the handler's object is returned.
        /// </summary>
        public CategoriesResult Any(CategoriesRequest categoriesRequest)
        {
            CategoriesResult categoriesResult = new CategoriesResult();
            CategoriesRequestHandler categoryRequestHandler = new CategoriesRequestHandler();

            try
            {
                categoriesResult.ErrorCode = ApiKeyHelper.CheckApiKey(categoriesRequest.ApiKey, ApiKeys.Unity);
                if (categoriesResult.ErrorCode != ErrorCode.None)
                {
                    return categoriesResult;
                }

                // Unlike the other category calls, AuthKey is passed as a separate argument as
                // well as inside the request.
                return categoryRequestHandler.Get(categoriesRequest, categoriesRequest.AuthKey);
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                categoriesResult.ErrorCode = ErrorCode.Unknown;
                return categoriesResult;
            }
        }

        /// <summary>
        /// Creates a category by delegating to the handler once the Unity key has passed. The
        /// handler's result, including its error code, reaches the caller unchanged.
        /// </summary>
        public CreateCategoryResult Any(CreateCategoryRequest createCategoryRequest)
        {
            CreateCategoryResult createCategoryResult = new CreateCategoryResult();
            CategoriesRequestHandler categoryRequestHandler = new CategoriesRequestHandler();

            try
            {
                createCategoryResult.ErrorCode = ApiKeyHelper.CheckApiKey(createCategoryRequest.ApiKey, ApiKeys.Unity);
                if (createCategoryResult.ErrorCode != ErrorCode.None)
                {
                    return createCategoryResult;
                }

                return categoryRequestHandler.Create(createCategoryRequest);
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                createCategoryResult.ErrorCode = ErrorCode.Unknown;
                return createCategoryResult;
            }
        }

        /// <summary>
        /// Edits a category through the handler after the Unity key check. The local result is
        /// returned only for a rejected key or an exception.
        /// </summary>
        public EditCategoryResult Any(EditCategoryRequest editCategoryRequest)
        {
            EditCategoryResult editCategoryResult = new EditCategoryResult();
            CategoriesRequestHandler categoryRequestHandler = new CategoriesRequestHandler();

            try
            {
                editCategoryResult.ErrorCode = ApiKeyHelper.CheckApiKey(editCategoryRequest.ApiKey, ApiKeys.Unity);
                if (editCategoryResult.ErrorCode != ErrorCode.None)
                {
                    return editCategoryResult;
                }

                return categoryRequestHandler.Edit(editCategoryRequest);
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                editCategoryResult.ErrorCode = ErrorCode.Unknown;
                return editCategoryResult;
            }
        }

        /// <summary>
        /// Deletes a category through the handler after the Unity key check. Exceptions inside the
        /// handler become ErrorCode.Unknown here.
        /// </summary>
        public DeleteCategoryResult Any(DeleteCategoryRequest deleteCategoryRequest)
        {
            DeleteCategoryResult deleteCategoryResult = new DeleteCategoryResult();
            CategoriesRequestHandler categoryRequestHandler = new CategoriesRequestHandler();

            try
            {
                deleteCategoryResult.ErrorCode = ApiKeyHelper.CheckApiKey(deleteCategoryRequest.ApiKey, ApiKeys.Unity);
                if (deleteCategoryResult.ErrorCode != ErrorCode.None)
                {
                    return deleteCategoryResult;
                }

                return categoryRequestHandler.Delete(deleteCategoryRequest);
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                deleteCategoryResult.ErrorCode = ErrorCode.Unknown;
                return deleteCategoryResult;
            }
        }

        /// <summary>
        /// Resets categories through the handler after the Unity key check. What a reset restores
        /// is decided in CategoriesRequestHandler.Reset.
        /// </summary>
        public ResetCategoryResult Any(ResetCategoryRequest resetCategoryRequest)
        {
            ResetCategoryResult resetCategoryResult = new ResetCategoryResult();
            CategoriesRequestHandler categoryRequestHandler = new CategoriesRequestHandler();

            try
            {
                resetCategoryResult.ErrorCode = ApiKeyHelper.CheckApiKey(resetCategoryRequest.ApiKey, ApiKeys.Unity);
                if (resetCategoryResult.ErrorCode != ErrorCode.None)
                {
                    return resetCategoryResult;
                }

                return categoryRequestHandler.Reset(resetCategoryRequest);
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                resetCategoryResult.ErrorCode = ErrorCode.Unknown;
                return resetCategoryResult;
            }
        }

        /// <summary>
        /// Moves a category through the handler after the Unity key check. The new position rules
        /// belong to CategoriesRequestHandler.Move.
        /// </summary>
        public MoveCategoryResult Any(MoveCategoryRequest moveCategoryRequest)
        {
            MoveCategoryResult moveCategoryResult = new MoveCategoryResult();
            CategoriesRequestHandler categoryRequestHandler = new CategoriesRequestHandler();

            try
            {
                moveCategoryResult.ErrorCode = ApiKeyHelper.CheckApiKey(moveCategoryRequest.ApiKey, ApiKeys.Unity);
                if (moveCategoryResult.ErrorCode != ErrorCode.None)
                {
                    return moveCategoryResult;
                }

                return categoryRequestHandler.Move(moveCategoryRequest);
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                moveCategoryResult.ErrorCode = ErrorCode.Unknown;
                return moveCategoryResult;
            }
        }

        /// <summary>
        /// Changes links between categories and items through the handler after the Unity key
        /// check.
        /// </summary>
        public CreateLinkCategoryResult Any(CreateLinkCategoryRequest createLinkCategoryRequest)
        {
            CreateLinkCategoryResult createLinkCategoryResult = new CreateLinkCategoryResult();
            CategoriesRequestHandler categoryRequestHandler = new CategoriesRequestHandler();

            try
            {
                createLinkCategoryResult.ErrorCode = ApiKeyHelper.CheckApiKey(createLinkCategoryRequest.ApiKey, ApiKeys.Unity);
                if (createLinkCategoryResult.ErrorCode != ErrorCode.None)
                {
                    return createLinkCategoryResult;
                }

                // A single handler call, CreateAndDeleteLink, serves this request type, so one
                // request can drive both creating and deleting links.
                return categoryRequestHandler.CreateAndDeleteLink(createLinkCategoryRequest);
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                createLinkCategoryResult.ErrorCode = ErrorCode.Unknown;
                return createLinkCategoryResult;
            }
        }

        /// <summary>
        /// Builds the menu through MenuRequestHandler after the Unity key check. The handler's
        /// result is returned directly.
        /// </summary>
        public MenuResult Any(MenuRequest menuRequest)
        {
            MenuResult menuResult = new MenuResult();
            MenuRequestHandler menuRequestHandler = new MenuRequestHandler();

            try
            {
                menuResult.ErrorCode = ApiKeyHelper.CheckApiKey(menuRequest.ApiKey, ApiKeys.Unity);
                if (menuResult.ErrorCode != ErrorCode.None)
                {
                    return menuResult;
                }

                // The request carries no parental control state: not active
                return menuRequestHandler.Get(menuRequest, menuRequest.AuthKey, false);
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                menuResult.ErrorCode = ErrorCode.Unknown;
                return menuResult;
            }
        }

        /// <summary>
        /// Gets media through MediaRequestHandler after the Unity key check. This is the only
        /// asynchronous handler call among the category, menu and media endpoints.
        /// </summary>
        public async Task<MediaResult> Any(MediaRequest mediaRequest)
        {
            MediaResult mediaResult = new MediaResult();
            MediaRequestHandler mediaRequestHandler = new MediaRequestHandler();

            try
            {
                mediaResult.ErrorCode = ApiKeyHelper.CheckApiKey(mediaRequest.ApiKey, ApiKeys.Unity);
                if (mediaResult.ErrorCode != ErrorCode.None)
                {
                    return mediaResult;
                }

                // Awaiting inside the try block means a fault in the handler's task is caught here
                // and reported as ErrorCode.Unknown, instead of surfacing as a failed task.
                return await mediaRequestHandler.Get(mediaRequest, mediaRequest.AuthKey);
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                mediaResult.ErrorCode = ErrorCode.Unknown;
                return mediaResult;
            }
        }

        /// <summary>
        /// Lists modules through ModuleRequestHandler after the Unity key check, returning the
        /// handler's result object directly.
        /// </summary>
        public ModulesResult Any(ModulesRequest modulesRequest)
        {
            ModulesResult modulesResult = new ModulesResult();
            ModuleRequestHandler moduleRequestHandler = new ModuleRequestHandler();

            try
            {
                modulesResult.ErrorCode = ApiKeyHelper.CheckApiKey(modulesRequest.ApiKey, ApiKeys.Unity);
                if (modulesResult.ErrorCode != ErrorCode.None)
                {
                    return modulesResult;
                }

                return moduleRequestHandler.GetModules(modulesRequest);
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                modulesResult.ErrorCode = ErrorCode.Unknown;
                return modulesResult;
            }
        }

        /// <summary>
        /// Changes a module's settings through ModuleRequestHandler, which hands back its result
        /// through a callback instead of a return value. The local result is created first so that
        /// a rejected key or an exception still has an object to carry the error code.
        /// </summary>
        public SetModuleResult Any(SetModuleRequest setModuleRequest)
        {
            SetModuleResult clientEventResult = new SetModuleResult();
            ModuleRequestHandler clientEventsRequestHandler = new ModuleRequestHandler();

            try
            {
                clientEventResult.ErrorCode = ApiKeyHelper.CheckApiKey(setModuleRequest.ApiKey, ApiKeys.Unity);
                if (clientEventResult.ErrorCode != ErrorCode.None)
                {
                    return clientEventResult;
                }

                // The callback replaces clientEventResult with the handler's object. If the
                // handler throws after calling it, the catch block sets Unknown on that replaced
                // object.
                clientEventsRequestHandler.SetModule(setModuleRequest, (SetModuleResult setModuleResult) =>
                {
                    clientEventResult = setModuleResult;
                });

                // Returns whatever the callback has assigned by the time SetModule returns. If it
                // has not run, the caller gets the local result, whose ErrorCode is still the None
                // set by the key check.
                return clientEventResult;
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                clientEventResult.ErrorCode = ErrorCode.Unknown;
                return clientEventResult;
            }
        }

        /// <summary>
        /// Gets the showcase module through the handler after the Unity key check. This one returns
        /// its result directly instead of through a callback.
        /// </summary>
        public ModuleShowcaseResult Any(ModuleShowcaseRequest moduleShowcaseRequest)
        {
            ModuleShowcaseResult moduleShowcaseResult = new ModuleShowcaseResult();
            ModuleRequestHandler moduleRequestHandler = new ModuleRequestHandler();

            try
            {
                moduleShowcaseResult.ErrorCode = ApiKeyHelper.CheckApiKey(moduleShowcaseRequest.ApiKey, ApiKeys.Unity);
                if (moduleShowcaseResult.ErrorCode != ErrorCode.None)
                {
                    return moduleShowcaseResult;
                }

                return moduleRequestHandler.GetShowcaseModule(moduleShowcaseRequest);
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                moduleShowcaseResult.ErrorCode = ErrorCode.Unknown;
                return moduleShowcaseResult;
            }
        }

        /// <summary>
        /// Marks a module as the showcase through a callback-based handler call. The result flows
        /// through the callback as it does for SetModule.
        /// </summary>
        public SetModuleAsShowcaseResult Any(SetModuleAsShowcaseRequest setModuleAsShowcaseRequest)
        {
            SetModuleAsShowcaseResult clientEventResult = new SetModuleAsShowcaseResult();
            ModuleRequestHandler clientEventsRequestHandler = new ModuleRequestHandler();

            try
            {
                clientEventResult.ErrorCode = ApiKeyHelper.CheckApiKey(setModuleAsShowcaseRequest.ApiKey, ApiKeys.Unity);
                if (clientEventResult.ErrorCode != ErrorCode.None)
                {
                    return clientEventResult;
                }

                // The callback's result replaces the local one. Until it runs, the local result
                // carries the None set by the key check.
                clientEventsRequestHandler.SetModuleAsShowcase(setModuleAsShowcaseRequest, (SetModuleAsShowcaseResult setModuleAsShowcaseResult) =>
                {
                    clientEventResult = setModuleAsShowcaseResult;
                });

                return clientEventResult;
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                clientEventResult.ErrorCode = ErrorCode.Unknown;
                return clientEventResult;
            }
        }

        /// <summary>
        /// Resets modules through a callback-based handler call after the Unity key check. The
        /// result is returned as it is after ResetModules completes.
        /// </summary>
        public ResetModulesResult Any(ResetModulesRequest resetModulesRequest)
        {
            ResetModulesResult clientEventResult = new ResetModulesResult();
            ModuleRequestHandler clientEventsRequestHandler = new ModuleRequestHandler();

            try
            {
                clientEventResult.ErrorCode = ApiKeyHelper.CheckApiKey(resetModulesRequest.ApiKey, ApiKeys.Unity);
                if (clientEventResult.ErrorCode != ErrorCode.None)
                {
                    return clientEventResult;
                }

                // If ResetModules returns without invoking the callback, the caller receives the
                // local result with ErrorCode.None.
                clientEventsRequestHandler.ResetModules(resetModulesRequest, (ResetModulesResult resetModulesResult) =>
                {
                    clientEventResult = resetModulesResult;
                });

                return clientEventResult;
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                clientEventResult.ErrorCode = ErrorCode.Unknown;
                return clientEventResult;
            }
        }

        /// <summary>
        /// Updates module positions through a callback-based handler call after the Unity key
        /// check. It follows the same capture-and-return pattern as the other module setters.
        /// </summary>
        public ModulesPositionsResult Any(ModulesPositionsRequest modulesPositionsRequest)
        {
            ModulesPositionsResult clientEventResult = new ModulesPositionsResult();
            ModuleRequestHandler clientEventsRequestHandler = new ModuleRequestHandler();

            try
            {
                clientEventResult.ErrorCode = ApiKeyHelper.CheckApiKey(modulesPositionsRequest.ApiKey, ApiKeys.Unity);
                if (clientEventResult.ErrorCode != ErrorCode.None)
                {
                    return clientEventResult;
                }

                // The returned result is the one the callback assigned, or the local one with
                // ErrorCode.None if the callback has not run by the time UpdateModulesPositions
                // returns.
                clientEventsRequestHandler.UpdateModulesPositions(modulesPositionsRequest, (ModulesPositionsResult modulesPositionsResult) =>
                {
                    clientEventResult = modulesPositionsResult;
                });

                return clientEventResult;
            }
            catch (Exception exception)
            {
                ILog log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", exception);
                clientEventResult.ErrorCode = ErrorCode.Unknown;
                return clientEventResult;
            }
        }
    }
}
