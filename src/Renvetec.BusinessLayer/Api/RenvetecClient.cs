/*
 * Wraps the local server's calls to a remote cloud service. Each request method builds a request
 * object and sends it through a new ServiceStack JsonServiceClient. It catches exceptions raised
 * while the call runs and turns them into a logged error result, a null or false, instead of
 * letting them escape. Most calls go to the static CloudUrl, which is resolved lazily through
 * ServerCloudServerAttributionHelper or set with SetServerUrl; IsAliveAsync and
 * GetServerAttributionTask take their address from the caller instead. A separate static cache
 * holds the newest known cloud version, refreshed from a configured URL at most once every six
 * hours after a successful read. Because the URL and the version live in static fields, every
 * instance and the static CheckToken share them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Api.Common;
using Renvetec.Api.Common.NAS;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.Cloud;
using Renvetec.BusinessLayer.Versioning;
using Renvetec.Common;
using Renvetec.Framework;
using ServiceStack;
using ServiceStack.Text;

namespace Renvetec.BusinessLayer.Api
{
    /// <summary>
    /// The only state is the static fields. Creating several instances, or reusing one, does not
    /// change where requests go.
    /// </summary>
    public class RenvetecClient : IRenvetecClient
    {
        /// <summary>
        /// Starts at DateTime.MinValue, so the first call to GetCurrentCloudVersion always goes to
        /// the network. It is moved forward only after a fetched version string parses.
        /// </summary>
        private static DateTime _lastCheckCloudVersion;
        /// <summary>
        /// Seeded with the local server version, so before any successful fetch, or when every
        /// fetch fails, the reported cloud version equals this server's own.
        /// </summary>
        private static Version _cloudVersion = ServerVersion.GetVersion();

        /// <summary>
        /// Returns the higher of the local server version and the version published at
        /// CloudVersionUrl, and keeps that result for six hours.
        /// </summary>
        public static Version GetCurrentCloudVersion()
        {
            // Cache check: after a successful check at 10:00 UTC, calls until 16:00 return the
            // stored value without a request; from 16:00 on, a new fetch is made.
            if (_lastCheckCloudVersion.AddHours(6) > DateTime.UtcNow)
                return _cloudVersion;

            Version versionFromWebsite;
            // The helper is resolved from the service locator on each refresh, so the locator must
            // be set up before the first refresh runs.
            var webRequestHelper = ServiceLocator.Current.GetInstance<IWebRequestHelper>();
            // The fetched body must be a plain version string such as 3.2.1. Any other content,
            // including a null or empty reply, fails TryParse below and leaves the cached value in
            // place.
            string versionString = webRequestHelper.GetStringUtf8(Configuration.ConfigurationManager.Configuration.CloudVersionUrl, null, null, 30000, null, null);
            if (Version.TryParse(versionString, out versionFromWebsite))
            {
                Version currentServerVersion = ServerVersion.GetVersion();
                // Keeps the larger version. For example, local 3.4 against published 3.3 gives
                // 3.4, so a server ahead of the published release never reports an older cloud
                // version.
                _cloudVersion = currentServerVersion > versionFromWebsite ? currentServerVersion : versionFromWebsite;

                // The timestamp moves only after a parsed reply. An unreachable or malformed
                // source is therefore tried again on every call instead of being cached for six
                // hours, and the previous _cloudVersion is returned in the meantime.
                _lastCheckCloudVersion = DateTime.UtcNow;
            }

            return _cloudVersion;
        }
        
        /// <summary>
        /// Base address used by almost every request method. It stays null until a value is stored,
        /// for example through SetServerUrl.
        /// </summary>
        private static string _cloudServerUrl = null;
        /// <summary>
        /// Every read that finds a null, empty or whitespace value runs a new server attribution. A
        /// failed attribution is therefore tried again on the next read, not remembered.
        /// </summary>
        public static string CloudUrl
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_cloudServerUrl))
                {
                    ServerCloudServerAttributionHelper helper = new ServerCloudServerAttributionHelper();
                    // The field is read again after this call, so any URL stored during the
                    // attribution is what the getter returns. If nothing was stored, the blank
                    // value is returned and handed to the client constructors below.
                    helper.ComputeCloudServerAttribution();
                }

                return _cloudServerUrl;
            }
        }


        /// <summary>
        /// Overwrites the shared address. Each request builds its own JsonServiceClient from
        /// CloudUrl, so the new value applies from the next call without recreating any client.
        /// Passing null or whitespace makes the next CloudUrl read run attribution again.
        /// </summary>
        public static void SetServerUrl(string url)
        {
            _cloudServerUrl = url;
        }

        /// <summary>
        /// Instance access to the static CloudUrl. Callers that hold only IRenvetecClient can read
        /// it and, through the getter, trigger lazy attribution.
        /// </summary>
        public string GetCloudUrl()
        {
            return CloudUrl;
        }


        /// <summary>
        /// Synchronous GET of one named collection for the given auth key. On failure the caller
        /// gets an empty result with ErrorCode set to Error, never an exception.
        /// </summary>
        public DownloadCollectionFromCloudResult DownloadFromCloud(Guid authKey, string collection)
        {
            DownloadCollectionFromCloudResult resultToReturn = new DownloadCollectionFromCloudResult();
            DownloadCollectionFromCloudRequest request = new DownloadCollectionFromCloudRequest
            {
                AuthKey = authKey,
                Collection = collection
            };

            try
            {
                // The client is built from CloudUrl here inside the try, so an exception raised
                // while resolving the address also ends in the catch below.
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    // Get blocks the calling thread until the reply is deserialized. The reply is
                    // returned as sent, with no check of its ErrorCode.
                    resultToReturn = client.Get<DownloadCollectionFromCloudResult>(request);
                    return resultToReturn;
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /DownloadCollectionFromCloudRequest", e);
                // resultToReturn is still the empty object created at the top, because the
                // assignment above is skipped when Get throws.
                resultToReturn.ErrorCode = ErrorCode.Error;
                return resultToReturn;
            }
        }

        /// <summary>
        /// Sends a server log request without waiting for its reply.
        /// </summary>
        public void ServerLog(ServerLogRequest serverLogRequest)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    // The task from GetAsync is not awaited, so the method returns as soon as the
                    // request starts. The catch below sees only exceptions thrown synchronously,
                    // such as those from resolving CloudUrl or building the client, not a failed
                    // reply.
                    client.GetAsync<ServerLogRequest>(serverLogRequest);
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to log Server start", e);
            }
        }

        /// <summary>
        /// Copies device and application details from an authentication request into an
        /// AuthLogRequest tagged with the given id. Like ServerLog, it starts the GET without
        /// awaiting it.
        /// </summary>
        public void AuthLog(AuthRequest req, Guid id)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    // Only the fields listed here are forwarded. Anything else carried by the
                    // AuthRequest is left out of the log entry.
                    AuthLogRequest authLogRequest = new AuthLogRequest
                    {
                        ID = id,
                        DeviceId = req.DeviceId,
                        Version = req.Version,
                        DeviceType = req.DeviceType,
                        DeviceFamily = req.DeviceFamily,
                        OSVersion = req.OSVersion,
                        IP = req.IP,
                        ApplicationName = req.ApplicationName
                    };
                    client.GetAsync<AuthLogRequest>(authLogRequest);
                }

            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to log local connection", e);
            }
        }

        /// <summary>
        /// Fetches NAS statistics for the auth key, sending the LocalServer API key. Failures are
        /// logged and mapped to a result with ErrorCode.Error.
        /// </summary>
        public async Task<StatisticNasResult> StatNas(Guid authKey)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    StatisticNasRequest statisticNasRequest = new StatisticNasRequest
                    {
                        ApiKey = ApiKeys.LocalServer,
                        AuthKey = authKey
                    };
                    // Awaiting inside the using block keeps the client alive until the reply is
                    // read; it is disposed only after the await completes.
                    var result = await client.GetAsync<StatisticNasResult>(statisticNasRequest);
                    return result;
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /StatisticNas", e);
                return new StatisticNasResult() { ErrorCode = ErrorCode.Error };
            }
        }

        #region ActivateToken

        /// <summary>
        /// Activates a token for the given auth key with no device id set. A failure here is not
        /// logged, only reported as ErrorCode.Error.
        /// </summary>
        public async Task<ActivateTokenResult> ActivateToken(Guid authkey, string token)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    ActivateTokenRequest request = new ActivateTokenRequest
                    {
                        AuthKey = authkey,
                        Token = token,
                        DeviceId = null,
                        ApiKey = ApiKeys.LocalServer
                    };

                    var result = await client.GetAsync<ActivateTokenResult>(request);
                    return result;
                }
            }
            catch (Exception)
            {
                return new ActivateTokenResult { ErrorCode = ErrorCode.Error };
            }
        }
        #endregion

        #region IsAlive
        public async Task<IsAliveResult> IsAliveAsync(string ip, int port)
        {
            try
            {
                // ip is inserted as given, so an IPv6 literal must already be in square brackets,
                // for example [::1], for the URL to be valid.
                using (JsonServiceClient client = new JsonServiceClient($"https://{ip}:{port}/"))
                {
                    IsAliveRequest requestTicket = new IsAliveRequest
                    {
                        ApiKey = ApiKeys.CloudServer
                    };
                    var result = await client.GetAsync<IsAliveResult>(requestTicket);
                    return result;
                }
            }
            catch (Exception)
            {
                // Any failure, including an unreachable host or a failed HTTPS connection, gives
                // ErrorCode.Error with no log entry.
                return new IsAliveResult() { ErrorCode = ErrorCode.Error };
            }
        }
        #endregion

        #region Consider Hash

        /// <summary>
        /// Sends the scraper id, hash and item type as a ConsiderManualChoiceRequest. It returns
        /// the server's ErrorCodeResult, or one marked Error on failure.
        /// </summary>
        public async Task<ErrorCodeResult> ConsiderManualChoice(string id, string hash, ItemType itemType)
        {
            ErrorCodeResult result = new ErrorCodeResult();
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    ConsiderManualChoiceRequest request = new ConsiderManualChoiceRequest
                    {
                        ApiKey = ApiKeys.LocalServer,
                        IdScraper = id,
                        Hash = hash,
                        ItemType = itemType
                    };

                    // If GetAsync throws, result keeps the instance created above, which the catch
                    // then marks as Error.
                    result = await client.GetAsync<ErrorCodeResult>(request);
                }

                return result;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /ConsiderManualChoiceRequest", e);
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }
        
        /// <summary>
        /// Same exchange as ConsiderManualChoice, except that the request type sent is
        /// ConsiderAutoChoiceRequest.
        /// </summary>
        public async Task<ErrorCodeResult> ConsiderAutoChoice(string id, string hash, ItemType itemType)
        {
            ErrorCodeResult result = new ErrorCodeResult();
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    ConsiderAutoChoiceRequest request = new ConsiderAutoChoiceRequest
                    {
                        ApiKey = ApiKeys.LocalServer,
                        IdScraper = id,
                        Hash = hash,
                        ItemType = itemType
                    };

                    result = await client.GetAsync<ErrorCodeResult>(request);
                }

                return result;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /ConsiderAutoChoiceRequest", e);
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }

        /// <summary>
        /// Asks the cloud for an id matching the hash, language and item type, and reduces the
        /// reply to that id alone.
        /// </summary>
        public async Task<string> GetTheBestIdFromHash(string hash, string language, ItemType itemType)
        {
            BestIdFromHashResult result = null;
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    BestIdFromHashRequest request = new BestIdFromHashRequest
                    {
                        ApiKey = ApiKeys.LocalServer,
                        Hash = hash,
                        Language = language,
                        ItemType = itemType
                    };

                    result = await client.GetAsync<BestIdFromHashResult>(request);
                }

                // A missing reply and any code other than Success both give null, the same value
                // returned after an exception. Only a Success reply yields result.Id, which may
                // itself be null.
                if(result == null || result.ErrorCode != ErrorCode.Success)
                {
                    return null;
                }

                return result.Id;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /BestIdFromHashRequest", e);
                return null;
            }
        }
        #endregion

        #region Consider Name
        /// <summary>
        /// Sends a name for a scraper id, together with the language and item type. It returns the
        /// server's ErrorCodeResult, or one marked Error on failure.
        /// </summary>
        public async Task<ErrorCodeResult> ConsiderManualName(string id, string name, string language, ItemType itemType)
        {
            ErrorCodeResult result = new ErrorCodeResult();
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    ConsiderManualNameRequest request = new ConsiderManualNameRequest
                    {
                        ApiKey = ApiKeys.LocalServer,
                        IdScraper = id,
                        Name = name,
                        Language = language,
                        ItemType = itemType
                    };

                    result = await client.GetAsync<ErrorCodeResult>(request);
                }

                return result;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /ConsiderManualNameRequest", e);
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }
        
        /// <summary>
        /// Name-based counterpart of GetTheBestIdFromHash, with the same rule: null for anything
        /// but a non-null Success reply.
        /// </summary>
        public async Task<string> GetTheBestIdFromName(string name, string language, ItemType itemType)
        {
            BestIdFromNameResult result = null;
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    BestIdFromNameRequest request = new BestIdFromNameRequest
                    {
                        ApiKey = ApiKeys.LocalServer,
                        Name = name,
                        Language = language,
                        ItemType = itemType
                    };

                    result = await client.GetAsync<BestIdFromNameResult>(request);
                }

                if (result == null || result.ErrorCode != ErrorCode.Success)
                {
                    return null;
                }

                return result.Id;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /BestIdFromNameRequest", e);
                return null;
            }
        }
        #endregion

        #region Consider technical info

        /// <summary>
        /// Forwards a request built by the caller after stamping it with the LocalServer API key.
        /// </summary>
        public async Task<ErrorCodeResult> ConsiderAllTechnicalsInfo(ConsiderAllTechnicalsInfoRequest considerAllTechnicalsInfoRequest)
        {
            ErrorCodeResult result = new ErrorCodeResult();
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    // This writes into the caller's object, so the request passed in carries the
                    // LocalServer key after the call, even if the send then fails.
                    considerAllTechnicalsInfoRequest.ApiKey = ApiKeys.LocalServer;
                    result = await client.GetAsync<ErrorCodeResult>(considerAllTechnicalsInfoRequest);
                }

                return result;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /ConsiderAllTechnicalsInfoRequest", e);
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }

        #endregion

        #region GetTitleById
        /// <summary>
        /// Looks up a title for a scraper id in a given culture. It is the only request here sent
        /// with the Unity API key instead of LocalServer.
        /// </summary>
        public async Task<TitleByIdResult> GetTitleByIdRequest(string scraperid, ItemType itemType, string cultureName)
        {
            TitleByIdResult result = new TitleByIdResult();
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    TitleByIdRequest request = new TitleByIdRequest
                    {
                        ApiKey = ApiKeys.Unity,
                        Id = scraperid,
                        ItemType = itemType,
                        CultureName = cultureName
                    };

                    result = await client.GetAsync<TitleByIdResult>(request);
                    return result;
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /GetTitleByIdRequest", e);
                result.ErrorCode = ErrorCode.Error;
                return result;
            }


        }
        #endregion

        #region MutualizeTitleById
        /// <summary>
        /// Submits a title for an id and culture and reduces the outcome to a bool.
        /// </summary>
        public async Task<bool> MutualizeTitleById(string id, ItemType itemType, string title, string cultureName)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    MutualizeTitleByIdRequest request = new MutualizeTitleByIdRequest
                    {
                        ApiKey = ApiKeys.LocalServer,
                        Title = title,
                        Id = id,
                        ItemType = itemType,
                        CultureName = cultureName
                    };

                    // The reply is checked inside the using block. A null reply counts as failure,
                    // just like a non-Success code, and only a non-null Success reply returns
                    // true.
                    MutualizeTitleByIdResult result = await client.GetAsync<MutualizeTitleByIdResult>(request);
                    if (result == null || result.ErrorCode != ErrorCode.Success)
                    {
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /MutualizeTitleByIdRequest", e);
                return false;
            }
        }
        #endregion

        #region GetTheBestTechnicalInfo
        /// <summary>
        /// Returns the cloud's best technical info for a hash. After an exception it returns
        /// result, which is still null at that point, so callers must check for null as well as
        /// ErrorCode.
        /// </summary>
        public async Task<BestTechnicalInfoResult> GetTheBestTechnicalInfo(string hash)
        {
            BestTechnicalInfoResult result = null;
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    BestTechnicalInfoRequest request = new BestTechnicalInfoRequest()
                    {
                        ApiKey = ApiKeys.LocalServer,
                        Hash = hash
                    };

                    result = await client.GetAsync<BestTechnicalInfoResult>(request);
                }
                return result;

            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /BestTechnicalInfoRequest", e);
                return result;
            }
        }
        #endregion

        #region GetScraperId

        /// <summary>
        /// Converts an id from one scraper id type to another. As in GetTheBestTechnicalInfo, an
        /// exception gives null instead of an Error result.
        /// </summary>
        public async Task<ScraperIdResult> GetScraperId(string id, ScraperIdType scraperIdTypeRequest, ScraperIdType scraperIdTypeResult)
        {
            ScraperIdResult result = null;
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    ScraperIdRequest request = new ScraperIdRequest()
                    {
                        ApiKey = ApiKeys.LocalServer,
                        ScraperIdValueRequest = id,
                        ScraperIdTypeRequest = scraperIdTypeRequest,
                        ScraperIdTypeResult = scraperIdTypeResult
                    };

                    result = await client.GetAsync<ScraperIdResult>(request);
                }
                return result;

            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /ScraperIdRequest", e);
                return result;
            }
        }
        #endregion

        #region Authentification
        /// <summary>
        /// Sends the caller's AuthRequest unchanged. No API key is added here, so the cloud
        /// receives whatever the caller set.
        /// </summary>
        public async Task<AuthResult> Auth(AuthRequest authRequest)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    AuthResult result = await client.GetAsync<AuthResult>(authRequest);
                    return result;
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /AuthRequest", e);
                return new AuthResult { ErrorCode = ErrorCode.Error };
            }
        }
        #endregion


        #region Licence
        /// <summary>
        /// Passes the caller's LicenceRequest through unchanged and maps failures to a
        /// LicenceResult marked Error.
        /// </summary>
        public async Task<LicenceResult> GetLicenceAsync(LicenceRequest licenceRequest)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    LicenceResult result = await client.GetAsync<LicenceResult>(licenceRequest);
                    return result;
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /LicenceRequest", e);
                return new LicenceResult { ErrorCode = ErrorCode.Error };
            }
        }
        #endregion

        #region TestStorageRequest
        /// <summary>
        /// Synchronous storage check sent with the Admin API key, not the LocalServer key used by
        /// most calls.
        /// </summary>
        public TestStorageResult TestStorage()
        {
            TestStorageResult resultToReturn = new TestStorageResult();
            TestStorageRequest testStorageRequest = new TestStorageRequest
            {
                ApiKey = ApiKeys.Admin
            };

            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    // On an exception this assignment is skipped, and the catch marks the preset
                    // instance as Error.
                    resultToReturn = client.Get<TestStorageResult>(testStorageRequest);
                    return resultToReturn;
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /TestStorageRequest", e);
                resultToReturn.ErrorCode = ErrorCode.Error;
                return resultToReturn;
            }
        }
        #endregion

        #region GetAvailableVersion

        /// <summary>
        /// Asks which version is available for a platform. The application name is fixed to the
        /// literal below, so the caller chooses only the platform.
        /// </summary>
        public AvailableVersionResult GetAvailableVersion(string platform)
        {
            try
            {
                AvailableVersionRequest request = new AvailableVersionRequest
                {
                    ApiKey = ApiKeys.LocalServer,
                    Platform = platform,
                    Application = "Renvetec"
                };

                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    // Returning from inside using still disposes the client once Get has produced
                    // the reply.
                    return client.Get<AvailableVersionResult>(request);
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /AvailableVersionRequest", e);
                return new AvailableVersionResult { ErrorCode = ErrorCode.Error };
            }
        }
        #endregion

        #region CheckThirdParty

        /// <summary>
        /// Checks a third-party API key with the cloud, sending it together with this server's
        /// LocalServer key.
        /// </summary>
        public CheckThirdPartyResult CheckThirdParty(Guid thrirPartyApiKey)
        {
            try
            {
                CheckThirdPartyRequest request = new CheckThirdPartyRequest
                {
                    ApiKey = ApiKeys.LocalServer,
                    ThirdPartyApiKey = thrirPartyApiKey
                };

                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    return client.Get<CheckThirdPartyResult>(request);
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /CheckThirdPartyRequest", e);
                return new CheckThirdPartyResult { ErrorCode = ErrorCode.Error };
            }
        }

        #endregion

        #region RolesFromUser

        /// <summary>
        /// Passes the caller's roles request through unchanged; failures give a RolesResult marked
        /// Error.
        /// </summary>
        public async Task<RolesResult> RolesFromUser(RolesRequest rolesFromUserRequest)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    var result = await client.GetAsync<RolesResult>(rolesFromUserRequest);
                    return result;
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to get roles from user", e);
                return new RolesResult() { ErrorCode = ErrorCode.Error };
            }
        }
        #endregion


        #region GetSoundtrackId
        /// <summary>
        /// This method and the lookups that follow are synchronous pass-throughs. The caller's
        /// request is sent unchanged with a blocking Get, and any exception becomes an Error result
        /// of the matching type.
        /// </summary>
        public GetSoundtrackIdResult GetSoundtrackIdIfExists(GetSoundtrackIdRequest getSoundtrackIdRequest)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    return client.Get<GetSoundtrackIdResult>(getSoundtrackIdRequest);
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to get soundtrack", e);
                return new GetSoundtrackIdResult { ErrorCode = ErrorCode.Error };
            }
        }

        #endregion

        #region GetDefaultSoundtrackId
        public GetDefaultSoundtrackIdResult GetDefaultSoundtrackId(GetDefaultSoundtrackIdRequest getSoundtrackIdRequest)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    return client.Get<GetDefaultSoundtrackIdResult>(getSoundtrackIdRequest);
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to get default soundtrack", e);
                return new GetDefaultSoundtrackIdResult { ErrorCode = ErrorCode.Error };
            }
        }
        #endregion

        #region GetAnimatedBackground
        public GetAnimatedBackgroundIdResult GetAnimatedBackgroundId(GetAnimatedBackgroundIdRequest getAnimatedBackgroundIdRequest)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    return client.Get<GetAnimatedBackgroundIdResult>(getAnimatedBackgroundIdRequest);
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to get animated background", e);
                return new GetAnimatedBackgroundIdResult { ErrorCode = ErrorCode.Error };
            }
        }

        /// <summary>
        /// Returns the background's last modification as ticks. The parameter named ...Result is
        /// the request object that gets sent.
        /// </summary>
        public GetAnimatedBackgroundLastModificationTicksResult GetAnimatedBackgroundLastModificationTicks(GetAnimatedBackgroundLastModificationTicksRequest getAnimatedBackgroundLastModificationTicksResult)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    return client.Get<GetAnimatedBackgroundLastModificationTicksResult>(getAnimatedBackgroundLastModificationTicksResult);
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to get animated background last modification date", e);
                return new GetAnimatedBackgroundLastModificationTicksResult { ErrorCode = ErrorCode.Error };
            }
        }
        /// <summary>
        /// Builds the download request from the background id, adds the LocalServer key and fetches
        /// it with a blocking Get.
        /// </summary>
        public DownloadAnimatedBackgroundVideoResult DownloadAnimatedBackground(string animatedBackgroundId)
        {
            try
            {
                DownloadAnimatedBackgroundVideoRequest request = new DownloadAnimatedBackgroundVideoRequest
                {
                    ApiKey = ApiKeys.LocalServer,
                    AnimatedBackgroundId = animatedBackgroundId
                };

                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    return client.Get<DownloadAnimatedBackgroundVideoResult>(request);
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /DownloadAnimatedBackgroundVideo", e);
                return new DownloadAnimatedBackgroundVideoResult { ErrorCode = ErrorCode.Error };
            }
        }
        #endregion
        #region GetNewSoundtrackForUser


        /// <summary>
        /// Awaited pass-through of the caller's request for a user's new soundtracks; failures give
        /// a result marked Error.
        /// </summary>
        public async Task<GetNewSoundtracksForUserResult> GetNewSoundtrackForUser(GetNewSoundtracksForUserRequest getNewSoundtracksForUser)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    GetNewSoundtracksForUserResult result = await client.GetAsync<GetNewSoundtracksForUserResult>(getNewSoundtracksForUser);
                    return result;
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to get new personal soundtrack", e);
                return new GetNewSoundtracksForUserResult { ErrorCode = ErrorCode.Error };
            }
        }

        #endregion

        #region RegisterTeamViewerId

        /// <summary>
        /// Blocking pass-through of the caller's registration request; failures give a result
        /// marked Error.
        /// </summary>
        public RegisterTeamViewerIdResult RegisterTeamViewerId(RegisterTeamViewerIdRequest request)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    return client.Get<RegisterTeamViewerIdResult>(request);
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /RegisterTeamViewerId", e);
                return new RegisterTeamViewerIdResult
                {
                    ErrorCode = ErrorCode.Error
                };
            }
        }

        #endregion

        #region SendCsvCollection

        /// <summary>
        /// Sent with Post instead of Get, so ServiceStack serializes the request into the body
        /// instead of the URL.
        /// </summary>
        public CsvCollectionResult SendCsvCollection(CsvCollectionRequest request)
        {
            CsvCollectionResult result = new CsvCollectionResult();
            // The caller never sees this Success preset. A completed Post replaces result, and the
            // only other path leads to the Error assignment below.
            result.ErrorCode = ErrorCode.Success;

            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    result = client.Post<CsvCollectionResult>(request);
                    return result;
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /SendCsvCollectionResult", e);
            }

            // Reached only after the catch, because the try block returns on success. The preset
            // object is returned with ErrorCode set to Error.
            result.ErrorCode = ErrorCode.Error;
            return result;
        }

        #endregion



        #region UploadSoundtrack

        /// <summary>
        /// Uploads soundtrack bytes as a multipart file. The bytes are first written to a temporary
        /// file because PostFileWithRequest takes a FileInfo, and the request object travels with
        /// it.
        /// </summary>
        public UploadSoundtrackResult UploadSoundtrack(UploadSoundtrackRequest request, byte[] bytesToWrite)
        {
            try
            {
                string tempSoundtrackFilePath = FileHelper.CreateTempFile(bytesToWrite);

                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    // The path is fixed and relative to CloudUrl, and the file is posted under the
                    // form field name upload.
                    UploadSoundtrackResult result = client.PostFileWithRequest<UploadSoundtrackResult>("/api/1.2/UploadSoundtrack", new FileInfo(tempSoundtrackFilePath), request, "upload");
                    // The temporary file is deleted only after the post has returned a result.
                    File.Delete(tempSoundtrackFilePath);
                    return result;
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /UploadSoundtrack", e);
                return new UploadSoundtrackResult { ErrorCode = ErrorCode.Error };
            }
        }

        #endregion

        #region DownloadSoundtrack

        /// <summary>
        /// Builds a download request from the id and a flag marking a default soundtrack, and adds
        /// the LocalServer key.
        /// </summary>
        public DownloadSoundtrackResult DownloadSoundtrack(string soundtrackId, bool isDefaultSoundtrack)
        {
            try
            {
                DownloadSoundtrackRequest request = new DownloadSoundtrackRequest
                {
                    ApiKey = ApiKeys.LocalServer,
                    SoundtrackId = soundtrackId,
                    IsDefaultSoundtrack = isDefaultSoundtrack
                };

                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    return client.Get<DownloadSoundtrackResult>(request);
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /DownloadSoundtrack", e);
                return new DownloadSoundtrackResult { ErrorCode = ErrorCode.Error };
            }
        }

        #endregion
        #region DeletePersonnalSoundtrackOnCloud
        /// <summary>
        /// Asks the cloud to delete a personal soundtrack by id. Like the other calls, the
        /// operation is sent as a GET.
        /// </summary>
        public DeletePersonalSoundtrackOnCloudResult DeletePersonnalSoundtrackOnCloud(string soundtrackId)
        {
            try
            {
                DeletePersonalSoundtrackOnCloudRequest request = new DeletePersonalSoundtrackOnCloudRequest
                    {
                        ApiKey = ApiKeys.LocalServer,
                        SoundtrackId = soundtrackId
                    };

                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    return client.Get<DeletePersonalSoundtrackOnCloudResult>(request);
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /DeletePersonalSoundtrack", e);
                return new DeletePersonalSoundtrackOnCloudResult { ErrorCode = ErrorCode.Error };
            }
        }



        #endregion

        #region Consider Hash pour une série

        /// <summary>
        /// Sends a hash with the auto-scan flag and an episode list string. listEpisode is passed
        /// on as given, so its format is whatever the cloud endpoint parses.
        /// </summary>
        public async Task<ErrorCodeResult> ConsiderHashForSeasonEpisode(string hash, bool autoScan, string listEpisode)
        {
            ErrorCodeResult result = new ErrorCodeResult();
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    ConsiderChoiceSeasonEpisodeRequest request = new ConsiderChoiceSeasonEpisodeRequest();
                        
                        request.ApiKey = ApiKeys.LocalServer;
                        request.Hash = hash;
                        request.AutoScan = autoScan;
                        request.ListEpisode = listEpisode;
                        result = await client.GetAsync<ErrorCodeResult>(request);
                }

                return result;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /ConsiderHashForSeasonEpisode", e);
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }



        /// <summary>
        /// Fetches the episode list for a hash. Unlike GetTheBestTechnicalInfo and GetScraperId, it
        /// returns a new result marked Error after an exception, not null.
        /// </summary>
        public async Task<ListEpisodeFromHashResult> GetListEpisodeFromHash(string hash)
        {
            ListEpisodeFromHashResult result = null;

            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    GetListEpisodeFromHashRequest request = new GetListEpisodeFromHashRequest();
                    request.ApiKey = ApiKeys.LocalServer;
                    request.Hash = hash;

                    result = await client.GetAsync<ListEpisodeFromHashResult>(request);
                }
                return result;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /GetListEpisodeFromHash", e);
                // A new object is needed here because result is still null when GetAsync throws.
                result = new ListEpisodeFromHashResult();
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }
        #endregion

        #region Consider Hash pour un type de media

        /// <summary>
        /// Same shape as ConsiderHashForSeasonEpisode, with a media type in place of the episode
        /// list.
        /// </summary>
        public async Task<ErrorCodeResult> ConsiderHashForType(string hash, bool autoScan, MediaType type)
        {
            ErrorCodeResult result = new ErrorCodeResult();
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    ConsiderChoiceTypeRequest request = new ConsiderChoiceTypeRequest();

                    request.ApiKey = ApiKeys.LocalServer;
                    request.Hash = hash;
                    request.AutoScan = autoScan;
                    request.mediaType = type;
                    result = await client.GetAsync<ErrorCodeResult>(request);
                }

                return result;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /ConsiderHashForType", e);
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }

        #endregion

        #region IsUserAllowedToMutualize

        /// <summary>
        /// Awaited pass-through of the caller's request; failures are logged and give a result
        /// marked Error.
        /// </summary>
        public async Task<IsUserAllowedToMutualizeResult> IsUserAllowedToMutualize(IsUserAllowedToMutualizeRequest isUserAllowedToMutualizeRequest)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    var result = await client.GetAsync<IsUserAllowedToMutualizeResult>(isUserAllowedToMutualizeRequest);
                    return result;
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to get information of user to mutualize", e);
                return new IsUserAllowedToMutualizeResult() { ErrorCode = ErrorCode.Error };
            }
        }
        #endregion

        #region GetVideoStatus

        /// <summary>
        /// Sends the hash in a CheckVideoTypeCloudRequest with the LocalServer key. On failure it
        /// returns the preset result marked Error.
        /// </summary>
        public async Task<GetVideoTypeFromHashResult> GetVideoTypeFromHash(string hash)
        {
            GetVideoTypeFromHashResult result = new GetVideoTypeFromHashResult();

            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    CheckVideoTypeCloudRequest request = new CheckVideoTypeCloudRequest();

                    request.ApiKey = ApiKeys.LocalServer;
                    request.Hash = hash;

                    result = await client.GetAsync<GetVideoTypeFromHashResult>(request);
                }
                return result;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /GetVideoInBadType", e);
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }
        #endregion

        #region Statnas
        /// <summary>
        /// Wraps one stat log entry in a request with the LocalServer key and awaits the cloud's
        /// reply.
        /// </summary>
        public async Task<RegisterNewStatNasResult> RegisterNewStatNas(StatNasLog statNasLog)
        {
            RegisterNewStatNasResult result = new RegisterNewStatNasResult();
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    RegisterNewStatNasRequest request = new RegisterNewStatNasRequest();

                    request.ApiKey = ApiKeys.LocalServer;
                    request.StatNasLog = statNasLog;

                    result = await client.GetAsync<RegisterNewStatNasResult>(request);
                }
                return result;
            }
            catch (Exception e)
            {
                // From here on, most methods log through LogFormater with LogType.Exception and a
                // message list instead of LogHelper.
                LogFormater.LogMessage(LogType.Exception,
                            null,
                            null,
                            e,
                            new List<string> { "Unable to /RegisterNewStatNasResult" },
                            null);
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }

        #endregion

        #region GetSavedYoutubeSearch
        /// <summary>
        /// Sends the caller's GetSavedYoutubeSearchRequest unchanged with a blocking Get. On
        /// failure it returns the preset result marked Error.
        /// </summary>
        public GetSavedYoutubeSearchResult YoutubeStartSearch(GetSavedYoutubeSearchRequest request)
        {
            GetSavedYoutubeSearchResult result = new GetSavedYoutubeSearchResult();
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    result = client.Get<GetSavedYoutubeSearchResult>(request);
                    return result;
                }
            }
            catch (Exception e)
            {
                LogFormater.LogMessage(LogType.Exception,
                            null,
                            null,
                            e,
                            new List<string> { "Unable to /GetSavedYoutubeSearch" },
                            null);
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }

        #endregion
        
        #region SetSavedYoutubeSearch
        /// <summary>
        /// Saving also uses a GET of the caller's request. The reply, or the preset result marked
        /// Error, is returned.
        /// </summary>
        public SetSaveYoutubeSearchResult SaveYoutubeSearch(SetSaveYoutubeSearchRequest request)
        {
            SetSaveYoutubeSearchResult result = new SetSaveYoutubeSearchResult();
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    result = client.Get<SetSaveYoutubeSearchResult>(request);
                    return result;
                }
            }
            catch (Exception e)
            {
                LogFormater.LogMessage(LogType.Exception,
                            null,
                            null,
                            e,
                            new List<string> { "Unable to /SetSaveYoutubeSearch" },
                            null);
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }
        #endregion
        
        #region GetImdbRegex
        /// <summary>
        /// Blocking pass-through of the caller's GetImdbRegexRequest, with the same
        /// preset-and-mark-Error handling of failures.
        /// </summary>
        public GetImdbRegexResult GetImdbRegex(GetImdbRegexRequest request)
        {
            GetImdbRegexResult result = new GetImdbRegexResult();
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    result = client.Get<GetImdbRegexResult>(request);
                    return result;
                }
            }
            catch (Exception e)
            {
                LogFormater.LogMessage(LogType.Exception,
                            null,
                            null,
                            e,
                            new List<string> { "Unable to /GetImdbRegex" },
                            null);
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }
        #endregion

        #region TvdbJwtToken

        /// <summary>
        /// Requests a token using only the LocalServer key. Nothing is cached here, so each call
        /// makes a new request.
        /// </summary>
        public async Task<TvdbJwtTokenResult> TvdbJwtToken()
        {
            TvdbJwtTokenResult result = new TvdbJwtTokenResult();
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    TvdbJwtTokenRequest request = new TvdbJwtTokenRequest();
                    request.ApiKey = ApiKeys.LocalServer;
                    result = await client.GetAsync<TvdbJwtTokenResult>(request);
                }
                return result;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Unable to /TvdbJwtToken", e);
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }
        #endregion

        #region CheckToken
        /// <summary>
        /// Static, so it runs without an instance, but it still reads the shared CloudUrl and may
        /// trigger attribution. Failures are not logged.
        /// </summary>
        public static async Task<ErrorCodeResult> CheckToken(string token)
        {
            try
            {
                using (JsonServiceClient client = new JsonServiceClient(CloudUrl))
                {
                    CheckTokenRequest request = new CheckTokenRequest();
                    request.Token = token;
                    request.ApiKey = ApiKeys.LocalServer;
                    // The reply is returned as sent; callers read its ErrorCode to learn the
                    // outcome.
                    var result = await client.GetAsync<ErrorCodeResult>(request);
                    return result;
                }
            }
            catch (Exception)
            {
                return new ErrorCodeResult { ErrorCode = ErrorCode.Error };
            }
        }
        #endregion

        /// <summary>
        /// Asks the server at the given address for an attribution. Callers must handle three
        /// outcomes: the reply, null after a WebException, or a result marked Error after any other
        /// exception.
        /// </summary>
        public ServerAttributionResult GetServerAttributionTask(string address)
        {
            ServerAttributionResult serverAttributionResult = new ServerAttributionResult();
            try
            {
                // Because it uses the caller's address instead of CloudUrl, this call works before
                // CloudUrl has a value and does not trigger attribution itself.
                using (JsonServiceClient client = new JsonServiceClient(address))
                {
                    ServerAttributionRequest serverAttributionRequest = new ServerAttributionRequest
                    {
                        ApiKey = ApiKeys.LocalServer
                    };

                    serverAttributionResult = client.Get<ServerAttributionResult>(serverAttributionRequest);
                }
                return serverAttributionResult;
            }
            catch (WebException e)
            {
                // Network failures are logged as a warning with the address and the Cloud tag,
                // then return null, so callers can tell them apart from other failures.
                LogFormater.LogMessage(LogType.Warning, null, null, e,
                    new List<string> { "Impossible d'attribuer un serveur", $"Adresse : {address}" },
                    new List<Tags> { Tags.Cloud });
                return null;
            }
            catch (Exception e)
            {
                // Any other exception is logged as LogType.Exception and returns the preset result
                // marked Error instead of null.
                LogFormater.LogMessage(LogType.Exception,
                    null,
                    null,
                    e,
                    new List<string> { "Un problème avec RegisterNewStatNasResult", $"address (string) : {address}" },
                    new List<Tags> { Tags.Cloud });
                serverAttributionResult.ErrorCode = ErrorCode.Error;
                return serverAttributionResult;
            }
        }


    }
}
