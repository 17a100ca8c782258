using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using ServiceStack;
using ServiceStack.Logging;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.Api.Common.UdpMessage;
using Renvetec.BusinessLayer;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.BrowsingHelpers;
using Renvetec.BusinessLayer.Saga;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.Common;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Api.Handlers;
using Renvetec.Common.Database;
using Renvetec.Framework;
using Renvetec.BusinessLayer.PathHelpers;
using Renvetec.Models;
using ErrorCode = Renvetec.Api.Common.ErrorCode;
using Microsoft.Practices.ServiceLocation;

namespace Renvetec.Api
{
    public partial class RenvetecService : Service, IRenvetecService
    {
        public AllFiltersResult Any(AllFiltersRequest allFiltersRequest)
        {
            var allFiltersResult = new AllFiltersResult();
            try
            {
                var userPaths = new UserPaths(allFiltersRequest.AuthKey, allFiltersRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    var filters = repository.Entities.Menus.Where(a => a.Filters != "").Select(a => a.Code).ToArray();
                    allFiltersResult.Filters = filters;
                }
                allFiltersResult.ErrorCode = ErrorCode.Success;
            }
            catch (Exception exception)
            {
                var myLog = ServiceLocator.Current.GetInstance<ILog>();
                myLog.Error("Unexpected Error", exception);
                allFiltersResult.ErrorCode = ErrorCode.SystemError;
            }
            return allFiltersResult;
        }

        public FolderInfoResult Any(FolderInfoRequest folderInfoRequest)
        {
            var folderInfoResult = new FolderInfoResult();
            if (RenvetecController.ServerRuntimeType == ServerRuntimeType.MacOs)
            {
                folderInfoResult.ErrorCode = ErrorCode.SystemError;
                return folderInfoResult;
            }

            try
            {
                folderInfoResult.ErrorCode =
                    ApiKeyHelper.CheckApiKey(folderInfoRequest.ApiKey, new[] { ApiKeys.Unity });

                if (folderInfoResult.ErrorCode != ErrorCode.Success)
                    return folderInfoResult;

                var path = folderInfoRequest.Path;
                var char_ = "/";
                if (path.Contains("\\"))
                    char_ = "\\";

                var folderPath = path + char_ + ".Renvetec";
                if (!Directory.Exists(folderPath))
                    Directory.CreateDirectory(folderPath);

                var infoFilePath = folderPath + char_ + "info.dat";

                var deserializeFailed = false;
                var infoFileExists = File.Exists(infoFilePath);
                if (infoFileExists)
                {
                    try
                    {
                        var jsonRenvetecInfo = File.ReadAllText(infoFilePath);
                        folderInfoResult.RenvetecInfo = jsonRenvetecInfo.FromJson<RenvetecInfo>();
                    }
                    catch (Exception)
                    {
                        deserializeFailed = true;
                    }
                }

                if (folderInfoRequest.CreateIfNotExist)
                {
                    var needToWriteFile = !infoFileExists || deserializeFailed;

                    if (needToWriteFile)
                    {
                        var renvetecInfo = new RenvetecInfo();
                        renvetecInfo.StorageId = Guid.NewGuid();
                        var jsonRenvetecInfo = renvetecInfo.ToJson();
                        File.WriteAllText(infoFilePath, jsonRenvetecInfo);
                        folderInfoResult.RenvetecInfo = renvetecInfo;
                    }
                }
            }
            catch (Exception exception)
            {
                var myLog = ServiceLocator.Current.GetInstance<ILog>();
                myLog.Error("Unexpected Error", exception);
                folderInfoResult.ErrorCode = ErrorCode.SystemError;
            }
            return folderInfoResult;
        }

        public async Task<FoldersResult> Any(FoldersRequest foldersRequest)
        {
            var folderResult = new FoldersResult();
            foldersRequest.Password = CryptoHelper.Decrypt(foldersRequest.Password,
                "CRYPTO_KEY_PLACEHOLDER");

            try
            {
                if (foldersRequest.Path != null) foldersRequest.Path = foldersRequest.Path.Normalize();
                if (RenvetecController.ServerRuntimeType == ServerRuntimeType.MacOs)
                {
                    folderResult.ErrorCode = ErrorCode.BadRequest;
                    return folderResult;
                }

                var folderRequestHandler = new FolderRequestHandler();
                if (!string.IsNullOrWhiteSpace(foldersRequest.User) && !string.IsNullOrWhiteSpace(foldersRequest.Host) &&
                    !string.IsNullOrEmpty(foldersRequest.Password))
                {
                    if (string.Compare(foldersRequest.Host, Environment.MachineName, StringComparison.OrdinalIgnoreCase) == 0)
                        return await folderRequestHandler.GetFolder(foldersRequest);

                    using (new ImpersonateUser(foldersRequest.User, foldersRequest.Host, foldersRequest.Password, 9)) // NewCredentials
                        return await folderRequestHandler.GetFolder(foldersRequest);
                }

                using (new ImpersonateUser("Guest", null, null, 9)) // NewCredentials
                    return await folderRequestHandler.GetFolder(foldersRequest);
            }
            catch (Exception exception)
            {
                var myLog = ServiceLocator.Current.GetInstance<ILog>();
                myLog.Error("Unexpected Error", exception);
                folderResult.ErrorCode = ErrorCode.SystemError;
                return folderResult;
            }
        }


        public FilesResult Any(FilesRequest filesRequest)
        {
            var filesResult = new FilesResult();

            try
            {
                if (RenvetecController.ServerRuntimeType == ServerRuntimeType.MacOs)
                {
                    filesResult.ErrorCode = ErrorCode.BadRequest;
                    return filesResult;
                }

                var files = new List<string>();
                var filesWithPath = new List<string>();

                if (filesRequest.Path.EndsWith(":"))
                    filesRequest.Path = filesRequest.Path + Path.DirectorySeparatorChar;

                foreach (var fullName in DirectoryHelper.EnumerateFiles(filesRequest.Path).ToArray())
                {
                    var attributesDir = File.GetAttributes(fullName);
                    if ((attributesDir & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        var extention = Path.GetExtension(fullName);
                        if (extention != null && filesRequest.Extentions.Any(extention.Contains))
                        {
                            var fileInfo = new FileInfo(fullName);
                            files.Add(fileInfo.Name);
                            filesWithPath.Add(fullName);
                        }
                    }
                }
                filesResult.Files = files.ToArray();
                filesResult.FilesWithPath = filesWithPath.ToArray();
                filesResult.ErrorCode = ErrorCode.Success;
                return filesResult;
            }
            catch (Exception exception)
            {
                var myLog = ServiceLocator.Current.GetInstance<ILog>();
                myLog.Error("Unexpected Error", exception);
                filesResult.ErrorCode = ErrorCode.SystemError;
                return filesResult;
            }
        }

        public async Task<SharesResult> Any(SharesRequest sharesRequest)
        {
            var share = new SharesResult();
            try
            {
                share = await RenvetecV3Client.Share(sharesRequest.AuthKey);
            }
            catch (Exception exception)
            {
                var myLog = ServiceLocator.Current.GetInstance<ILog>();
                myLog.Error("Unexpected Error", exception);
                share.ErrorCode = ErrorCode.SystemError;
            }
            return share;
        }

        public async Task<ShareWithResult> Any(ShareWithRequest shareWithRequest)
        {
            var share = new ShareWithResult();
            try
            {
                share = await RenvetecV3Client.ShareWith(shareWithRequest.AuthKey, shareWithRequest.Email,
                    shareWithRequest.Collection);

                return share;
            }
            catch (Exception exception)
            {
                var myLog = ServiceLocator.Current.GetInstance<ILog>();
                myLog.Error("Unexpected Error", exception);
                share.ErrorCode = ErrorCode.SystemError;

                return share;
            }
        }

        public async Task<RemoveShareResult> Any(RemoveShareRequest removeShareRequest)
        {
            var share = new RemoveShareResult();
            try
            {
                share = await RenvetecV3Client.RemoveShare(removeShareRequest.AuthKey, removeShareRequest.Email);

                return share;
            }
            catch (Exception exception)
            {
                var myLog = ServiceLocator.Current.GetInstance<ILog>();
                myLog.Error("Unexpected Error", exception);
                share.ErrorCode = ErrorCode.SystemError;
                return share;
            }
        }

        public async Task<ServerMountResult> Any(ServerMountRequest mountRequest)
        {
            var result = new ServerMountResult
            {
                MountedPath = null,
                MountErrorCode = MountErrorCode.Mounted.ToString(),
                ErrorCode = ApiKeyHelper.CheckApiKey(mountRequest.ApiKey, new[] { ApiKeys.Unity })
            };

            if (result.ErrorCode != ErrorCode.Success)
                return result;

            var pathHelper = ServiceLocator.Current.GetInstance<IPathHelper>();
            try
            {
                var res = pathHelper.Mount(new Renvetec.Models.Folder
                {
                    Host = mountRequest.Host,
                    Path = mountRequest.Path,
                    UserName = mountRequest.UserName,
                    UserPassword = mountRequest.Password,
                });
                result.MountedPath = res.MountedPath;
                result.MountErrorCode =  res.MountErrorCode.ToString();
            }
            catch (Exception)
            {
                result.MountedPath = null;
                result.MountErrorCode = MountErrorCode.Mounted.ToString();
                result.ErrorCode = ErrorCode.SystemError;
            }

            return result;
        }

        public SharedFoldersResult Any(SharedFoldersRequest sharedFoldersRequest)
        {
            var result = new SharedFoldersResult()
            {
                Folders = null,
                ErrorCode = ApiKeyHelper.CheckApiKey(sharedFoldersRequest.ApiKey, new[] { ApiKeys.Unity })
            };

            if (result.ErrorCode != ErrorCode.Success)
                return result;

            sharedFoldersRequest.Password = CryptoHelper.Decrypt(sharedFoldersRequest.Password, "CRYPTO_KEY_PLACEHOLDER");
            var browsingHelper = ServiceLocator.Current.GetInstance<IBrowsingHelper>();
            try
            {
                result.Folders = browsingHelper.GetSmbShares(sharedFoldersRequest.Path, sharedFoldersRequest.Username, sharedFoldersRequest.Password, sharedFoldersRequest.Workgroup);
            }
            catch (Exception)
            {
                result.Folders = null;
                result.ErrorCode = ErrorCode.SystemError;
            }
            return result;
            
        }

        public async Task<TestCredentialResult> Any(TestCredentialRequest testCredentialRequest)
        {
            var result = new TestCredentialResult
            {
                IsValid = false,
                ErrorCode = ApiKeyHelper.CheckApiKey(testCredentialRequest.ApiKey, new[] { ApiKeys.Unity })
            };

            if (result.ErrorCode != ErrorCode.Success)
                return result;

            testCredentialRequest.Password = CryptoHelper.Decrypt(testCredentialRequest.Password,
                "CRYPTO_KEY_PLACEHOLDER");
            var browsingHelper = ServiceLocator.Current.GetInstance<IBrowsingHelper>();
            try
            {
               result.IsValid = await browsingHelper.TestCredential(testCredentialRequest.FolderInfo,  testCredentialRequest.Username, testCredentialRequest.Password);
            }
            catch (Exception)
            {
                result.IsValid = false;
                result.ErrorCode = ErrorCode.SystemError;
            }

            return result;
        }

        public StateResult Any(StateRequest stateRequest)
        {
            var stateResult = new StateResult();
            var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();

            try
            {
                var userPaths = new UserPaths(stateRequest.AuthKey, stateRequest.Collection);
                if (!File.Exists(userPaths.DatabasePath))
                    return stateResult;

                using (var repository = new Repository(userPaths))
                {
                    stateResult.Notifications = taskManager.GetNotifications(stateRequest.AuthKey, stateRequest.Collection);
                    stateResult.Date = DateTime.UtcNow.Ticks;
                    stateResult.LastMediasScasErrorUpdate = repository.SettingsRepository.GetDictValue<long>(DatabaseParameters.LastMediasScasErrorUpdate);
                    stateResult.TaskCount = taskManager.GetTasksCount(stateRequest.AuthKey, stateRequest.Collection);
                    stateResult.ErrorCode = ErrorCode.Success;
                }
                
                return stateResult;
            }
            catch (Exception exception)
            {
                LogFormater.LogMessage(LogType.Warning, stateRequest?.AuthKey.ToString() , stateRequest?.Collection, exception, new List<string> { "Erreur dans stateRequest" }, null);
                
                stateResult.ErrorCode = ErrorCode.SystemError;
                return stateResult;
            }
        }

        public async Task<AllGroupResult> Any(AllGroupRequest allGroupRequest)
        {
            var allGroupResult = new AllGroupResult();

            try
            {
                var userPaths = new UserPaths(allGroupRequest.AuthKey, allGroupRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    var groups = repository.ItemRepository.GetAllGroups();
                    if (groups == null || groups.Length == 0)
                        return allGroupResult;

                    var listGroup = groups.Select(k => new Common.Group { Id = k.Id, Title = k.Title }).ToList();

                    var sagaRequestHandler = new SagaRequestHandler();

                    Guid? itemId = await sagaRequestHandler.GetSagaGroupIdIfExistFor(repository, allGroupRequest.Id);
                    if (itemId.HasValue)
                    {
                        var saga = listGroup.FirstOrDefault(ps => ps.Id == itemId);
                        if (saga != null)
                        {
                            listGroup.Remove(saga);
                            listGroup.Insert(0, saga);
                        }
                    }

                    allGroupResult.ListGroup = listGroup.ToArray();
                }

                return allGroupResult;
            }
            catch (Exception exception)
            {
                allGroupResult.ErrorCode = ErrorCode.SystemError;
                var myLog = ServiceLocator.Current.GetInstance<ILog>();
                myLog.Error("Unexpected Error", exception);
                return allGroupResult;
            }
        }

#if RENVETEC_DUPLICATE_ENDPOINTS // the fuller copy of this endpoint is built (README)
        public async Task<AllActivatedGroupResult> Any(AllActivatedGroupRequest allActivatedGroupRequest)
        {
            var allActivatedGroupResult = new AllActivatedGroupResult();
            try
            {
                var userPaths = new UserPaths(allActivatedGroupRequest.AuthKey, allActivatedGroupRequest.Collection);

                using (var repository = new Repository(userPaths))
                {
                    var groupsActivated = await repository.ItemRepository.GetAllActivateGroup();

                    if (groupsActivated == null || groupsActivated.Length == 0)
                    {
                        allActivatedGroupResult.ErrorResult = ErrorCode.Success;
                        return allActivatedGroupResult;
                    }

                    foreach (var group in groupsActivated)
                    {
                        var isAdult = await repository.GroupItemRepository.GetAdultOfGroup(group.Id);
                        var haveHorsSeries = await repository.ItemRepository.HaveHorsSerie(group.Id);
                        if(haveHorsSeries == null)
                            continue;

                        var showGroup = new Common.Group
                        {
                            Id = haveHorsSeries.Id,
                            Title = group.Title,
                            HasSeasonZero = haveHorsSeries.HasSeasonZero,
                            NumberOfSeasonZero = haveHorsSeries.NumberOfSeasonZero.HasValue ? haveHorsSeries.NumberOfSeasonZero.Max() : 0,
                        };

                        allActivatedGroupResult.List = allActivatedGroupResult.List.Concat(new[] { showGroup }).ToArray();
                    }

                    allActivatedGroupResult.ErrorResult = ErrorCode.Success;

                    return allActivatedGroupResult;

                }
            }
            catch (Exception exception)
            {
                var myLog = ServiceLocator.Current.GetInstance<ILog>();
                myLog.Error("Unexpected Error", exception);

                allActivatedGroupResult.ErrorResult = ErrorCode.SystemError;
                return allActivatedGroupResult;
            }
        }
#endif

        public ScanMediasResult Any(ScanMediasRequest scanMediasRequest)
        {
            var result = new ScanMediasResult();
            try
            {
                var userPaths = new UserPaths(scanMediasRequest.AuthKey, scanMediasRequest.Collection);
                if (scanMediasRequest.ScannedMedias != null)
                {
                    var scas = new SCAS(userPaths);
                    scas.Enqueue(scanMediasRequest.PreviewTotalMedias, scanMediasRequest.ScannedMedias);
                }
            }
            catch (Exception exception)
            {
                result.ErrorCode = ErrorCode.SystemError;
                var myLog = ServiceLocator.Current.GetInstance<ILog>();
                myLog.Error("Unexpected Error", exception);
            }
            
            return result;
        }

        public ErrorCodeResult Any(ClearMediaScasErrorRequest clearMediaScasErrorRequest)
        {
            var errorResult = ApiKeyHelper.CheckApiKey(clearMediaScasErrorRequest.ApiKey, new[] { ApiKeys.Unity });
            if (errorResult != ErrorCode.Success)
            {
                return new ErrorCodeResult() { ErrorCode = errorResult };
            }

            try
            {
                var userPaths = new UserPaths(clearMediaScasErrorRequest.AuthKey, clearMediaScasErrorRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    repository.MediaScasErrorRepository.DeleteAllMediaScasError();
                    repository.SaveChanges();
                }

                errorResult = ErrorCode.Success;
            }
            catch (Exception exception)
            {
                errorResult = ErrorCode.SystemError;
                var myLog = ServiceLocator.Current.GetInstance<ILog>();
                myLog.Error("Unexpected Error", exception);
            }

            return new ErrorCodeResult { ErrorCode = errorResult };
        }

        public ErrorCodeResult Any(RemoveListOfMediaScasErrorRequest removeListOfMediaScasErrorRequest)
        {
            var errorResult = ApiKeyHelper.CheckApiKey(removeListOfMediaScasErrorRequest.ApiKey, new[] { ApiKeys.Unity });
            if (errorResult != ErrorCode.Success)
            {
                return new ErrorCodeResult() { ErrorCode = errorResult };
            }

            try
            {
                var userPaths = new UserPaths(removeListOfMediaScasErrorRequest.AuthKey, removeListOfMediaScasErrorRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    foreach (var media in removeListOfMediaScasErrorRequest.MediaScas)
                    {
                        if (media != null)
                        {
                            if (media.Hash != null) repository.MediaScasErrorRepository.DeleteMediaScasErrorByHash(media.Hash);
                            if (media.Path != null) repository.MediaScasErrorRepository.DeleteMediaScasErrorByPath(media.Path);
                        }
                    }

                    repository.SaveChanges();
                }

                errorResult = ErrorCode.Success;
            }
            catch (Exception exception)
            {
                errorResult = ErrorCode.SystemError;
                var myLog = ServiceLocator.Current.GetInstance<ILog>();
                myLog.Error("Unexpected Error", exception);
            }

            return new ErrorCodeResult { ErrorCode = errorResult };
        }

        public CountMediaScasErrorResult Any(CountMediaScasErrorRequest countMediaScasErrorRequest)
        {
            var countMediaScasErrorResult = new CountMediaScasErrorResult();

            var errorResult = ApiKeyHelper.CheckApiKey(countMediaScasErrorRequest.ApiKey, new[] { ApiKeys.Unity });
            if (errorResult != ErrorCode.Success)
            {
                countMediaScasErrorResult.ErrorCode = errorResult;
                return countMediaScasErrorResult;
            }

            try
            {
                var userPaths = new UserPaths(countMediaScasErrorRequest.AuthKey, countMediaScasErrorRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    countMediaScasErrorResult.CountMedias = repository.MediaScasErrorRepository.GetNumberMediaScasError();
                }
                countMediaScasErrorResult.ErrorCode = ErrorCode.Success;
            }
            catch (Exception exception)
            {
                var myLog = ServiceLocator.Current.GetInstance<ILog>();
                myLog.Error("Unexpected Error", exception);
                countMediaScasErrorResult.ErrorCode = ErrorCode.SystemError;
            }

            return countMediaScasErrorResult;
        }
    }
}
