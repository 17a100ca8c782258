/*
 * Edits and reads the technical information stored for a video, and creates, renames and removes
 * user collections. Each endpoint checks the API key first, opens a Repository scoped to the
 * caller's auth key and collection, works on tracked entities, and then calls SaveChanges.
 * SetTechnicalInfo and ForceTechnicalInfo keep two records for a video: the Video row and an
 * optional TrueMediaInfo row. SetTechnicalInfo uses ProcessWithTechnicalInfo and
 * CompleteTechnicalInfo to fill only empty Video fields, from a remote RenvetecClient answer and
 * then from the request. ForceTechnicalInfo overwrites the fields outright. Exceptions are logged
 * and turned into ErrorCode.UnexpectedError instead of being passed on.
 */
using Microsoft.Practices.ServiceLocation;
using ServiceStack;
using ServiceStack.Logging;
using System;
using System.Collections.Generic;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using RenvetecBLL = Renvetec.BusinessLayer.Api;
using System.IO;
using System.Threading.Tasks;
using Renvetec.BusinessLayer;
using Renvetec.Common;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using Renvetec.Security.Licence;
using Renvetec.Api.Common.Requests;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.Collections;
using Renvetec.BusinessLayer.Stats;
using Renvetec.Common.Database;
using Renvetec.Models.Common;
using Renvetec.DataAccessLayer;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.BusinessLayer.RenvetecNAS;
using Newtonsoft.Json;
using Folder = Renvetec.Models.Folder;
using FolderType = Renvetec.Models.Common.FolderType;

namespace Renvetec.Api
{
    public partial class RenvetecService : Service, Renvetec.Common.IRenvetecService
    {
        /// <summary>
        /// Overwrites every technical field of the video with the request values, including null
        /// strings and zero numbers, unlike SetTechnicalInfo, which fills only empty fields.
        /// </summary>
        public async Task<ForceTechnicalInfoResult> Any(ForceTechnicalInfoRequest forceTechnicalInfoRequest)
        {
            var result = new ForceTechnicalInfoResult();
            try
            {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(forceTechnicalInfoRequest.ApiKey, ApiKeys.Unity);
                // Carries on only when the key check gives ErrorCode.Undefined; that value then
                // stays as the result code when the call succeeds.
                if (result.ErrorCode != ErrorCode.Undefined)
                    return result;

                var userPath = new UserPaths(forceTechnicalInfoRequest.AuthKey, forceTechnicalInfoRequest.Collection);
                using (var repository = new Repository(userPath))
                {
                    // The video is looked up by the request Id, and the same Id is used as TrueId
                    // for the TrueMediaInfo row.
                    Video video = repository.VideoRepository.GetVideo(forceTechnicalInfoRequest.Id);

                    // These assignments change the tracked entity, so the SaveChanges below writes
                    // them; ScanType, Height and Width have no Video counterpart and are not
                    // copied here.
                    video.AudioChannels = forceTechnicalInfoRequest.TechnicalInfo.AudioChannels;
                    video.AudioCodec = forceTechnicalInfoRequest.TechnicalInfo.AudioCodec;
                    video.AudioFormatProfile = forceTechnicalInfoRequest.TechnicalInfo.AudioFormatProfile;
                    video.AudioLanguages = forceTechnicalInfoRequest.TechnicalInfo.AudioLanguages;
                    video.Runtime = forceTechnicalInfoRequest.TechnicalInfo.Runtime;
                    video.Subtitles = forceTechnicalInfoRequest.TechnicalInfo.Subtitles;
                    video.VideoAspectRatio = forceTechnicalInfoRequest.TechnicalInfo.VideoAspectRatio;
                    video.VideoCodec = forceTechnicalInfoRequest.TechnicalInfo.VideoCodec;
                    video.VideoColorDepth = forceTechnicalInfoRequest.TechnicalInfo.VideoColorDepth;
                    video.VideoDefinition = forceTechnicalInfoRequest.TechnicalInfo.VideoDefinition;
                    video.VideoFramerate = forceTechnicalInfoRequest.TechnicalInfo.VideoFramerate;
                    video.Container = forceTechnicalInfoRequest.TechnicalInfo.Container;
                    video.HDR = forceTechnicalInfoRequest.TechnicalInfo.HDR;

                    // The request's TechnicalInfo is echoed back as is, not reread from the
                    // database.
                    result.TechnicalInfo = forceTechnicalInfoRequest.TechnicalInfo;

                    // Only TrueInfo requests touch the TrueMediaInfo row; other types change the
                    // Video row alone.
                    if (forceTechnicalInfoRequest.TechnicalInfo.TechnicalInfoType == TechnicalInfoTypeEnum.TrueInfo)
                    {
                        var trueMediaInfo = repository.VideoRepository.GetTrueMediaInfos(forceTechnicalInfoRequest.Id);
                        bool isAlreadyExists = trueMediaInfo != null;
                        // Built before the existence check so one object serves both the insert
                        // and the overwrite path.
                        var forcedTrueMediaInfo = NewTrueMediaInfo(forceTechnicalInfoRequest.Id, forceTechnicalInfoRequest.TechnicalInfo);
                        // When a row exists, SetValues copies every property of the new object
                        // onto the tracked one, so all stored true values are replaced, empty ones
                        // included.
                        if (!isAlreadyExists)
                            repository.VideoRepository.CreateTrueMediaInfo(forcedTrueMediaInfo);
                        else
                            repository.Entities.Entry(trueMediaInfo).CurrentValues.SetValues(forcedTrueMediaInfo);
                    }
                    // A single SaveChanges commits the Video changes and the TrueMediaInfo insert
                    // or update together.
                    repository.SaveChanges();
                }
                return result;
            }

            catch (Exception ex)
            {
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", ex);
                result.ErrorCode = ErrorCode.UnexpectedError;
                return result;
            }
        }

        /// <summary>
        /// Merges client-reported technical info into a video without overwriting values already
        /// present, and can fetch values from the remote service the first time a video is
        /// incomplete.
        /// </summary>
        public async Task<SetTechnicalInfoResult> Any(SetTechnicalInfoRequest setTechnicalInfoRequest)
        {
            var errorCodeResult = new SetTechnicalInfoResult();
            try
            {
                errorCodeResult.ErrorCode = ApiKeyHelper.CheckApiKey(setTechnicalInfoRequest.ApiKey, ApiKeys.Unity);
                // Same key gate as the other technical info endpoints: anything but Undefined is
                // returned at once.
                if (errorCodeResult.ErrorCode != ErrorCode.Undefined)
                    return errorCodeResult;

                var userPath = new UserPaths(setTechnicalInfoRequest.AuthKey, setTechnicalInfoRequest.Collection);
                using (var repository = new Repository(userPath))
                {
                    Video video = repository.VideoRepository.GetVideo(setTechnicalInfoRequest.Id);

                    // Must run before the saves below, because it changes the tracked video in
                    // place; a true result means at least one Video field or the
                    // first-mutualisation flag changed.
                    var newInfoFound = await ProcessWithTechnicalInfo(video, setTechnicalInfoRequest.TechnicalInfo);
                    // Read after ProcessWithTechnicalInfo, which never touches TrueMediaInfo, so
                    // this lookup reflects the stored row.
                    var trueMediaInfo = repository.VideoRepository.GetTrueMediaInfos(setTechnicalInfoRequest.Id);
                    var isAlreadyExists = trueMediaInfo != null;

                    // A null TechnicalInfo skips this block; the null check must come first or
                    // reading TechnicalInfoType would throw.
                    if (setTechnicalInfoRequest.TechnicalInfo != null && setTechnicalInfoRequest.TechnicalInfo.TechnicalInfoType == TechnicalInfoTypeEnum.TrueInfo)
                    {
                        // First report creates the row with every field, ScanType, Height and
                        // Width included; later reports go through the fill-empty path, which
                        // never changes those three.
                        if (!isAlreadyExists)
                        {
                            trueMediaInfo = NewTrueMediaInfo(setTechnicalInfoRequest.Id, setTechnicalInfoRequest.TechnicalInfo);
                            repository.VideoRepository.CreateTrueMediaInfo(trueMediaInfo);
                        }
                        else
                        {
                            // The return value is not needed because the tracked row is changed in
                            // place.
                            UpdateEmptyFieldsTrueMediaInfo(trueMediaInfo, setTechnicalInfoRequest.TechnicalInfo);
                        }
                        // Saves the true info, plus any Video changes already made by
                        // ProcessWithTechnicalInfo.
                        repository.SaveChanges();
                    }

                    // When nothing new was found, the result TechnicalInfo stays null and only the
                    // error code is returned.
                    if (newInfoFound)
                    {
                        var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();
                        // Queues a user notification for this collection before saving; the
                        // notification does not depend on the save.
                        taskManager.EnqueueNotification(userPath.UserId, userPath.Collection, "black", 3, "NewTechnicalInfo");

                        repository.SaveChanges();
                        // Returns the merged values now on the video, not the request values, so
                        // the client sees what was actually stored.
                        errorCodeResult.TechnicalInfo = new Api.Common.TechnicalInfo
                        {
                            Runtime = video.Runtime,
                            AudioChannels = video.AudioChannels,
                            AudioCodec = video.AudioCodec,
                            AudioFormatProfile = video.AudioFormatProfile,
                            AudioLanguages = video.AudioLanguages,
                            Container = video.Container,
                            Subtitles = video.Subtitles,
                            VideoAspectRatio = video.VideoAspectRatio,
                            VideoCodec = video.VideoCodec,
                            VideoDefinition = video.VideoDefinition,
                            VideoFramerate = video.VideoFramerate,
                            VideoColorDepth = video.VideoColorDepth,
                            HDR = video.HDR
                        };
                    }
                }
                // Resets the code to Undefined, the same value the key check gave on success.
                errorCodeResult.ErrorCode = ErrorCode.Undefined;
                return errorCodeResult;
            }
            catch (Exception ex)
            {
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", ex);
                errorCodeResult.ErrorCode = ErrorCode.UnexpectedError;
                return errorCodeResult;
            }
        }

        /// <summary>
        /// Reads the stored TrueMediaInfo row for a video Id and maps every True field back into a
        /// TechnicalInfo.
        /// </summary>
        public async Task<GetTrueMediaInfoResult> Any(GetTrueMediaInfoRequest getTrueMediaInfoRequest)
        {
            var result = new GetTrueMediaInfoResult();
            try
            {
                result.ErrorCode = ApiKeyHelper.CheckApiKey(getTrueMediaInfoRequest.ApiKey, ApiKeys.Unity);
                if (result.ErrorCode != ErrorCode.Undefined)
                    return result;

                var userPath = new UserPaths(getTrueMediaInfoRequest.AuthKey, getTrueMediaInfoRequest.Collection);
                using (var repository = new Repository(userPath))
                {
                    var trueMediaInfo = repository.VideoRepository.GetTrueMediaInfos(getTrueMediaInfoRequest.Id);
                    // When no row exists, TechnicalInfo stays null and the code becomes
                    // TrueMediaInfoNotFound; when one is found, the code stays Undefined from the
                    // key check.
                    if (trueMediaInfo != null)
                    {
                        result.TechnicalInfo = new Api.Common.TechnicalInfo
                        {
                            ScanType = trueMediaInfo.TrueScanType,
                            Runtime = trueMediaInfo.TrueRuntime,
                            Subtitles = trueMediaInfo.TrueSubtitles,
                            Container = trueMediaInfo.TrueContainer,
                            VideoAspectRatio = trueMediaInfo.TrueVideoAspectRatio,
                            VideoDefinition = trueMediaInfo.TrueVideoDefinition,
                            VideoCodec = trueMediaInfo.TrueVideoCodec,
                            VideoFramerate = trueMediaInfo.TrueVideoFramerate,
                            VideoColorDepth = trueMediaInfo.TrueVideoColorDepth,
                            Height = trueMediaInfo.TrueHeight,
                            Width = trueMediaInfo.TrueWidth,
                            AudioChannels = trueMediaInfo.TrueAudioChannels,
                            AudioCodec = trueMediaInfo.TrueAudioCodec,
                            AudioFormatProfile = trueMediaInfo.TrueAudioFormatProfile,
                            AudioLanguages = trueMediaInfo.TrueAudioLanguages,
                            HDR = trueMediaInfo.TrueHDR
                        };
                    }
                    else
                        result.ErrorCode = ErrorCode.TrueMediaInfoNotFound;

                    return result;
                }
            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.ServerError, getTrueMediaInfoRequest.AuthKey.ToString(), getTrueMediaInfoRequest.Collection, ex, new List<String> { "Erreur dans GetTrueMediaInfoRequest" });
                result.ErrorCode = ErrorCode.UnexpectedError;
                return result;
            }
        }

        /// <summary>
        /// Returns true only when it changed the video. Steps in order: report the client info
        /// remotely; stop if all thirteen fields are already filled; stop if a first mutualisation
        /// was already done; fetch the best info remotely; fill empty fields from it and then from
        /// the request.
        /// </summary>
        private async Task<bool> ProcessWithTechnicalInfo(Video dbVideo, TechnicalInfo technicalInfo)
        {
            // A missing video is not an error here; the caller just sees no new info.
            if (dbVideo == null)
                return false;

            // One client serves both remote calls below.
            RenvetecClient client = new RenvetecClient();

            // The report is fire-and-forget: any failure is swallowed so that local completion can
            // still go on.
            if (!string.IsNullOrEmpty(dbVideo.Hash) && technicalInfo != null)
            { 
                try
                {
                    var technicalsInfos = new ConsiderAllTechnicalsInfoRequest { Hash = dbVideo.Hash, Auto = true, TechnicalInfo = technicalInfo };
                    await client.ConsiderAllTechnicalsInfo(technicalsInfos);
                }
                catch {} // Une erreur ne doit pas arreter le reste
            }

            // The completeness test treats null or empty strings, whitespace-only HDR, and zero
            // color depth or runtime as missing, the same rules CompleteTechnicalInfo uses to
            // decide what to fill.
            if (!string.IsNullOrEmpty(dbVideo.Container) &&
                !string.IsNullOrEmpty(dbVideo.VideoAspectRatio) &&
                !string.IsNullOrEmpty(dbVideo.VideoFramerate) &&
                !string.IsNullOrEmpty(dbVideo.VideoCodec) &&
                !string.IsNullOrEmpty(dbVideo.VideoDefinition) &&
                dbVideo.VideoColorDepth != 0 &&
                !string.IsNullOrEmpty(dbVideo.AudioChannels) &&
                !string.IsNullOrEmpty(dbVideo.AudioCodec) &&
                !string.IsNullOrEmpty(dbVideo.AudioFormatProfile) &&
                !string.IsNullOrEmpty(dbVideo.Subtitles) &&
                !string.IsNullOrEmpty(dbVideo.AudioLanguages) &&
                !string.IsNullOrWhiteSpace(dbVideo.HDR) &&
                dbVideo.Runtime != 0)
            {
                return false; // Le technical info est complete, on ne déclenche pas de mutualisation
            }

            if (dbVideo.IsFirstMutualisationDone)
                return false; // Déjà mutualisé il y a un moment (on ne voulait pas rappeler à chaque lecture)

            BestTechnicalInfoResult technicalInfoResult;
            try
            {
                // Any remote failure ends the merge with false; the video is left untouched and
                // the first-mutualisation flag stays unset, so a later call will try again.
                technicalInfoResult = await client.GetTheBestTechnicalInfo(dbVideo.Hash);
            }
            catch
            {
                return false;
            }

            // Remote values are applied first, so where both sources have a value for an empty
            // field the remote one wins and the request one is ignored.
            bool changed = CompleteTechnicalInfo(dbVideo, technicalInfoResult.TechnicalInfo);
            if (technicalInfo != null)
            {
                // The call sits on the left of the OR so it always runs; with changed on the left,
                // a true value would skip it. Because the first call always sets
                // IsFirstMutualisationDone, changed is true whenever this point is reached.
                changed = CompleteTechnicalInfo(dbVideo, technicalInfo) || changed;
            }

            return changed;
        }

        /// <summary>
        /// Copies a value only when the video field is empty and the source field is not, so stored
        /// data is never overwritten. Example: Container empty with source MKV becomes MKV;
        /// VideoCodec already set keeps its value.
        /// </summary>
        private bool CompleteTechnicalInfo(Video dbVideo, TechnicalInfo technicalInfo)
        {
            // Stays false unless some field is filled or the flag is newly set.
            bool changed = false;
            if (string.IsNullOrEmpty(dbVideo.Container) && !string.IsNullOrEmpty(technicalInfo.Container))
            {
                dbVideo.Container = technicalInfo.Container;
                changed = true;
            }
            if (string.IsNullOrEmpty(dbVideo.VideoAspectRatio) && !string.IsNullOrEmpty(technicalInfo.VideoAspectRatio))
            {
                dbVideo.VideoAspectRatio = technicalInfo.VideoAspectRatio;
                changed = true;
            }
            if (string.IsNullOrEmpty(dbVideo.VideoFramerate) && !string.IsNullOrEmpty(technicalInfo.VideoFramerate))
            {
                dbVideo.VideoFramerate = technicalInfo.VideoFramerate;
                changed = true;
            }
            if (string.IsNullOrEmpty(dbVideo.VideoCodec) && !string.IsNullOrEmpty(technicalInfo.VideoCodec))
            {
                dbVideo.VideoCodec = technicalInfo.VideoCodec;
                changed = true;
            }
            if (string.IsNullOrEmpty(dbVideo.VideoDefinition) && !string.IsNullOrEmpty(technicalInfo.VideoDefinition))
            {
                dbVideo.VideoDefinition = technicalInfo.VideoDefinition;
                changed = true;
            }
            // Numeric fields use zero as their missing marker, so a real zero from the source
            // never counts as a value.
            if (dbVideo.VideoColorDepth == 0 && technicalInfo.VideoColorDepth != 0)
            {
                dbVideo.VideoColorDepth = technicalInfo.VideoColorDepth;
                changed = true;
            }
            if (string.IsNullOrEmpty(dbVideo.AudioChannels) && !string.IsNullOrEmpty(technicalInfo.AudioChannels))
            {
                dbVideo.AudioChannels = technicalInfo.AudioChannels;
                changed = true;
            }
            if (string.IsNullOrEmpty(dbVideo.AudioCodec) && !string.IsNullOrEmpty(technicalInfo.AudioCodec))
            {
                dbVideo.AudioCodec = technicalInfo.AudioCodec;
                changed = true;
            }
            if (string.IsNullOrEmpty(dbVideo.AudioFormatProfile) && !string.IsNullOrEmpty(technicalInfo.AudioFormatProfile))
            {
                dbVideo.AudioFormatProfile = technicalInfo.AudioFormatProfile;
                changed = true;
            }
            if (string.IsNullOrEmpty(dbVideo.Subtitles) && !string.IsNullOrEmpty(technicalInfo.Subtitles))
            {
                dbVideo.Subtitles = technicalInfo.Subtitles;
                changed = true;
            }
            // Runtime follows the same zero rule as color depth: a stored 0 is replaced by any
            // non-zero source runtime.
            if (dbVideo.Runtime == 0 && technicalInfo.Runtime != 0)
            {
                dbVideo.Runtime = technicalInfo.Runtime;
                changed = true;
            }
            if (string.IsNullOrEmpty(dbVideo.AudioLanguages) && !string.IsNullOrEmpty(technicalInfo.AudioLanguages))
            {
                dbVideo.AudioLanguages = technicalInfo.AudioLanguages;
                changed = true;
            }
            // HDR alone uses whitespace checks, so a stored blank string counts as missing and a
            // blank source is never copied.
            if (string.IsNullOrWhiteSpace(dbVideo.HDR) && !string.IsNullOrWhiteSpace(technicalInfo.HDR))
            {
                dbVideo.HDR = technicalInfo.HDR;
                changed = true;
            }
            // Setting the flag here means that in ProcessWithTechnicalInfo any later call for this
            // video stops before the remote fetch, even if fields are still empty.
            if (!dbVideo.IsFirstMutualisationDone)
            {
                dbVideo.IsFirstMutualisationDone = true;
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Builds a detached TrueMediaInfo holding every request field under the given Id; nothing
        /// is added to a repository here.
        /// </summary>
        public Renvetec.Models.TrueMediaInfo NewTrueMediaInfo(Guid trueId, TechnicalInfo technicalInfo)
        {
                var newTrueMediaInfo = new Renvetec.Models.TrueMediaInfo
                {
                    TrueId = trueId,
                    TrueScanType = technicalInfo.ScanType,
                    TrueRuntime = technicalInfo.Runtime,
                    TrueSubtitles = technicalInfo.Subtitles,
                    TrueContainer = technicalInfo.Container,
                    TrueVideoAspectRatio = technicalInfo.VideoAspectRatio,
                    TrueVideoDefinition = technicalInfo.VideoDefinition,
                    TrueVideoCodec = technicalInfo.VideoCodec,
                    TrueVideoFramerate = technicalInfo.VideoFramerate,
                    TrueVideoColorDepth = technicalInfo.VideoColorDepth,
                    TrueHeight = technicalInfo.Height,
                    TrueWidth = technicalInfo.Width,
                    TrueAudioChannels = technicalInfo.AudioChannels,
                    TrueAudioCodec = technicalInfo.AudioCodec,
                    TrueAudioFormatProfile = technicalInfo.AudioFormatProfile,
                    TrueAudioLanguages = technicalInfo.AudioLanguages,
                    TrueHDR = technicalInfo.HDR
                };
            return newTrueMediaInfo;
        }

        /// <summary>
        /// Fills only the empty True fields of an existing row, with the same missing-value rules
        /// as CompleteTechnicalInfo; ScanType, Height and Width are never updated, and the same
        /// instance is returned.
        /// </summary>
        private TrueMediaInfo UpdateEmptyFieldsTrueMediaInfo(TrueMediaInfo trueMediaInfo, Api.Common.TechnicalInfo technicalInfo)
        {
            // Stored non-empty values win: a second report with a different Container leaves the
            // first one in place.
            if (string.IsNullOrEmpty(trueMediaInfo.TrueContainer) && !string.IsNullOrEmpty(technicalInfo.Container))
                trueMediaInfo.TrueContainer = technicalInfo.Container;

            if (string.IsNullOrEmpty(trueMediaInfo.TrueVideoAspectRatio) && !string.IsNullOrEmpty(technicalInfo.VideoAspectRatio))
                trueMediaInfo.TrueVideoAspectRatio = technicalInfo.VideoAspectRatio;

            if (string.IsNullOrEmpty(trueMediaInfo.TrueVideoFramerate) && !string.IsNullOrEmpty(technicalInfo.VideoFramerate))
                trueMediaInfo.TrueVideoFramerate = technicalInfo.VideoFramerate;

            if (string.IsNullOrEmpty(trueMediaInfo.TrueVideoCodec) && !string.IsNullOrEmpty(technicalInfo.VideoCodec))
                trueMediaInfo.TrueVideoCodec = technicalInfo.VideoCodec;

            if (string.IsNullOrEmpty(trueMediaInfo.TrueVideoDefinition) && !string.IsNullOrEmpty(technicalInfo.VideoDefinition))
                trueMediaInfo.TrueVideoDefinition = technicalInfo.VideoDefinition;

            // Zero means missing for color depth and runtime, so a report of 0 never replaces a
            // stored value.
            if (trueMediaInfo.TrueVideoColorDepth == 0 && technicalInfo.VideoColorDepth != 0)
                trueMediaInfo.TrueVideoColorDepth = technicalInfo.VideoColorDepth;

            if (string.IsNullOrEmpty(trueMediaInfo.TrueAudioChannels) && !string.IsNullOrEmpty(technicalInfo.AudioChannels))
                trueMediaInfo.TrueAudioChannels = technicalInfo.AudioChannels;

            if (string.IsNullOrEmpty(trueMediaInfo.TrueAudioCodec) && !string.IsNullOrEmpty(technicalInfo.AudioCodec))
                trueMediaInfo.TrueAudioCodec = technicalInfo.AudioCodec;

            if (string.IsNullOrEmpty(trueMediaInfo.TrueAudioFormatProfile) && !string.IsNullOrEmpty(technicalInfo.AudioFormatProfile))
                trueMediaInfo.TrueAudioFormatProfile = technicalInfo.AudioFormatProfile;

            if (string.IsNullOrEmpty(trueMediaInfo.TrueSubtitles) && !string.IsNullOrEmpty(technicalInfo.Subtitles))
                trueMediaInfo.TrueSubtitles = technicalInfo.Subtitles;

            if (trueMediaInfo.TrueRuntime == 0 && technicalInfo.Runtime != 0)
                trueMediaInfo.TrueRuntime = technicalInfo.Runtime;

            if (string.IsNullOrEmpty(trueMediaInfo.TrueAudioLanguages) && !string.IsNullOrEmpty(technicalInfo.AudioLanguages))
                trueMediaInfo.TrueAudioLanguages = technicalInfo.AudioLanguages;

            // Unlike the Video HDR check, this one uses IsNullOrEmpty, so a whitespace-only stored
            // HDR counts as present.
            if (string.IsNullOrEmpty(trueMediaInfo.TrueHDR) && !string.IsNullOrEmpty(technicalInfo.HDR))
                trueMediaInfo.TrueHDR = technicalInfo.HDR;

            return trueMediaInfo;
        }

        /// <summary>
        /// Removes a collection for the caller through the shared ICollectionManager; only the
        /// manager's boolean result and exceptions change the code.
        /// </summary>
        public ErrorCodeResult Any(RemoveCollectionRequest removeCollectionRequest)
        {
            var r = new ErrorCodeResult();
            try
            {
                r.ErrorCode = ApiKeyHelper.CheckApiKey(removeCollectionRequest.ApiKey, ApiKeys.CloudServer, ApiKeys.Unity);
                if (r.ErrorCode != ErrorCode.Success)
                    return r;

                ICollectionManager collectionManager = ServiceLocator.Current.GetInstance<ICollectionManager>();
                // A false result becomes UnexpectedError; on true the code stays Success from the
                // key check.
                var result = collectionManager.Remove(removeCollectionRequest.AuthKey, removeCollectionRequest.Collection);
                if (!result)
                    r.ErrorCode = ErrorCode.UnexpectedError;
                return r;
            }
            catch (Exception ex)
            {
                // The log entry carries the auth key and collection so that the failure can be
                // traced to the user.
                LogFormater.LogMessage(LogType.ServerError, removeCollectionRequest.AuthKey.ToString(),
                                       removeCollectionRequest.Collection.ToString(), ex,
                                       new List<String> { "RemoveCollectionRequest" });
                r.ErrorCode = ErrorCode.UnexpectedError;
                return r;
            }
        }

        /// <summary>
        /// Renames a collection to NewAlias through ICollectionManager, with the same key gate and
        /// error mapping as removal.
        /// </summary>
        public ErrorCodeResult Any(RenameCollectionRequest renameCollectionRequest)
        {
            var r = new ErrorCodeResult();
            try
            {
                r.ErrorCode = ApiKeyHelper.CheckApiKey(renameCollectionRequest.ApiKey, ApiKeys.CloudServer, ApiKeys.Unity);
                if (r.ErrorCode != ErrorCode.Success)
                    return r;

                ICollectionManager collectionManager = ServiceLocator.Current.GetInstance<ICollectionManager>();
                // The collection keeps its identifier; only the alias handed to the manager
                // changes.
                var result = collectionManager.Rename(renameCollectionRequest.AuthKey, renameCollectionRequest.Collection, renameCollectionRequest.NewAlias);
                if (!result)
                    r.ErrorCode = ErrorCode.UnexpectedError;
                return r;
            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.ServerError, renameCollectionRequest.AuthKey.ToString(),
                                       renameCollectionRequest.Collection.ToString(), ex,
                                       new List<String> { "RenameCollectionRequest" });
                r.ErrorCode = ErrorCode.UnexpectedError;
                return r;
            }
        }

        /// <summary>
        /// Creates or reopens a collection database for a licensed user, writes account settings,
        /// and registers the collection; on any exception the collection directory is deleted.
        /// </summary>
        public async Task<InitDatabaseResult> Any(InitDatabaseRequest initDatabaseRequest)
        {
            var initDatabaseResult = new InitDatabaseResult();
            try
            {
                initDatabaseResult.ErrorCode = ApiKeyHelper.CheckApiKey(initDatabaseRequest.ApiKey, ApiKeys.CloudServer, ApiKeys.Unity);
                // Stops unless the key check gives Undefined; on success that value is left as the
                // result code.
                if (initDatabaseResult.ErrorCode != ErrorCode.Undefined)
                    return initDatabaseResult;

                // The email is lowercased before the licence lookup and before it is stored, so
                // both see the same form.
                initDatabaseRequest.Email = initDatabaseRequest.Email.ToLowerInvariant();
                // A failed licence check returns before any file is touched, so the cleanup in the
                // catch block does not run.
                var licenceManager = await GetLicenceAsync(initDatabaseRequest.AuthKey, initDatabaseRequest.Email);
                if (!licenceManager.IsLicenced)
                {
                    initDatabaseResult.ErrorCode = ErrorCode.InvalidLicence;
                    return initDatabaseResult;
                }

                var userPath = new UserPaths(initDatabaseRequest.AuthKey, initDatabaseRequest.Collection);

                // Only an existing zero-length file is removed; a database with content is
                // reopened and its settings overwritten below.
                if (Directory.Exists(userPath.CollectionPath) && File.Exists(userPath.DatabasePath))
                {
                    // Dans le cas où le user aurait un fichier vide (pour avoir fais une erreur en le créant par exemple), on supprime
                    var dbValue = new FileInfo(userPath.DatabasePath);
                    if (dbValue.Length == 0)
                        File.Delete(userPath.DatabasePath);
                }

                // create: true lets the repository build the database when the file is missing or
                // was just deleted.
                using (var repository = new Repository(userPath, create: true))
                {
                    repository.SettingsRepository.SetDictValue(DatabaseParameters.UserEmail, initDatabaseRequest.Email);
                    repository.SettingsRepository.SetDictValue(DatabaseParameters.UserId, initDatabaseRequest.AuthKey.ToString());
                    repository.SettingsRepository.SetDictValue(DatabaseParameters.CollectionName, initDatabaseRequest.Collection);
                    // Marks the account as configured in the same session as the identity
                    // settings, so one SaveChanges stores them all.
                    repository.SettingsRepository.SetDictValue(DatabaseParameters.IsAccountConfigured, true);

                    // A null Language leaves any stored language as it is.
                    if (initDatabaseRequest.Language != null)
                    {
                        repository.SettingsRepository.SetDictValue(DatabaseParameters.Language, initDatabaseRequest.Language);
                    }

                    // Stores the licence returned by the lookup above, keeping the database in
                    // step with that check.
                    repository.SettingsRepository.SetDictValue(DatabaseParameters.Licence, licenceManager.Licence);

                    // Fonction de test pour Renvetec-NAS
                    if (RenvetecNASHelper.IsRenvetecNAS())
                    {
                        // Adds two shared-folder entries that point at this machine's Videos
                        // share, one for movies and one for TV shows, with no credentials and an
                        // empty storage Id.
                        repository.SettingsRepository.AddFolder(new Folder { Id = System.Guid.NewGuid(), Path = "\\\\" + Environment.MachineName + "\\Videos\\Movies", Type = FolderType.Movie, Host = Environment.MachineName, Domain = Environment.UserDomainName,  UserName = null, UserPassword = null, StorageId = Guid.Empty });
                        repository.SettingsRepository.AddFolder(new Folder { Id = System.Guid.NewGuid(), Path = "\\\\" + Environment.MachineName + "\\Videos\\TVShows", Type = FolderType.TVShow, Host = Environment.MachineName, Domain = Environment.UserDomainName, UserName = null, UserPassword = null, StorageId = Guid.Empty });
                        
                        // Folder creation is best effort: failures are swallowed so that database
                        // setup still finishes.
                        try
                        {
                            // On essaye de creer les dossiers si il n'existe pas au prealable
                            if (!Directory.Exists(@"E:\ServerFolders\Videos\Movies")) Directory.CreateDirectory(@"E:\ServerFolders\Videos\Movies");
                            if (!Directory.Exists(@"E:\ServerFolders\Videos\TVShows")) Directory.CreateDirectory(@"E:\ServerFolders\Videos\TVShows");
                        }
                        catch { }
                    }
                    repository.SaveChanges();
                }

                // Registration runs after the database is saved; if it throws, the catch block
                // still deletes the new collection directory.
                ICollectionManager collectionManager = ServiceLocator.Current.GetInstance<ICollectionManager>();
                // With no alias, the collection name is used as its own alias.
                if (initDatabaseRequest.Alias == null)
                    collectionManager.AddCollection(initDatabaseRequest.AuthKey, initDatabaseRequest.Collection, initDatabaseRequest.Collection);
                else
                    collectionManager.AddCollection(initDatabaseRequest.AuthKey, initDatabaseRequest.Collection, initDatabaseRequest.Alias);
            }
            catch (Exception ex)
            {
                var log = ServiceLocator.Current.GetInstance<ILog>();
                log.Error("Unexpected Error", ex);
                initDatabaseResult.ErrorCode = ErrorCode.UnexpectedError;

                // If init process is a failure then clean database
                try
                {
                    // Paths are rebuilt here because userPath from the try block is out of scope
                    // in the catch.
                    var userPaths = new UserPaths(initDatabaseRequest.AuthKey, initDatabaseRequest.Collection);
                    // Recursive delete removes the whole collection directory, including a
                    // database that existed before this call; a failure here is only logged.
                    Directory.Delete(userPaths.CollectionPath, recursive: true);
                }
                catch (Exception ex2) { log.Error("Unexpected Error", ex2); }
            }
            
            // Returned on both paths: Undefined after success, UnexpectedError after an exception.
            return initDatabaseResult;
        }
    }
}
