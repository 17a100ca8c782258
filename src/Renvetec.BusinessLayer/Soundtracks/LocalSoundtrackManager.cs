/*
 * Stores soundtrack files on local disk under a per-user folder and asks the Renvetec server for
 * soundtrack ids. Init must supply a UserPaths instance before any file method runs, because every
 * file path is derived from its SoundtrackPath. Each file operation resolves the id through
 * GetSoundtrackFilePath, which refuses ids that land outside that folder. Server calls log
 * failures and return null or ErrorCode.Error instead of throwing. A successful remote delete also
 * removes the local copy.
 */
using System;
using System.IO;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Common;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.BusinessLayer.Api;
using ServiceStack.Logging;

namespace Renvetec.BusinessLayer.Soundtracks
{
    public class LocalSoundtrackManager : ISoundtrackManager
    {
        IUserPaths _userPaths;

        #region Properties
        private string SoundtrackPath
        {
            get
            {
                // The as-cast yields null for any other IUserPaths implementation, and reading
                // SoundtrackPath then throws outside the try below.
                string soundtrackPath = (_userPaths as UserPaths).SoundtrackPath;
                // The folder is created on demand on every read. A creation failure is only
                // logged, so the path is still returned, and later file calls on it fail or find
                // nothing.
                try
                {
                    if (!Directory.Exists(soundtrackPath))
                        Directory.CreateDirectory(soundtrackPath);
                }
                catch (Exception ex)
                {
                    ILog nLog = ServiceLocator.Current.GetInstance<ILog>();
                    nLog.Error(ex.Message, ex);
                }

                return soundtrackPath;
            }
        }
        #endregion Properties

        /// <summary>
        /// Returns the full path of the id inside the folder, or null when it resolves elsewhere.
        /// Example: folder /data/st with id abc gives /data/st/abc, which is accepted. Id ../x
        /// resolves to /data/x, which does not start with /data/st/, so the result is null.
        /// </summary>
        private static string GetSoundtrackFilePath(string soundtrackFolder, string soundtrackId)
        {
            string filePath = Path.Combine(soundtrackFolder, soundtrackId);
            string baseFullPath = Path.GetFullPath(String.IsNullOrEmpty(soundtrackFolder) ? "." : soundtrackFolder);
            // The trailing separator keeps a sibling path such as /data/st2/abc from passing the
            // prefix check against /data/st.
            if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFullPath += Path.DirectorySeparatorChar;
            }
            string fileFullPath = Path.GetFullPath(String.IsNullOrEmpty(filePath) ? "." : filePath);
            // An absolute id makes Path.Combine return the id itself, so it passes only if it
            // already lies inside the folder.
            if (!fileFullPath.StartsWith(baseFullPath, StringComparison.Ordinal))
            {
                return null;
            }
            return fileFullPath;
        }

       public bool ExistsPersonalSoundtrack(string soundtrackId)
       {
           // Any exception, including one from path resolution or from a missing Init, yields
           // false.
           try
           {
               if (String.IsNullOrEmpty(soundtrackId))
               {
                   return false;
               }

               string soundtrackPath = GetSoundtrackFilePath(SoundtrackPath, soundtrackId);
               return soundtrackPath != null && File.Exists(soundtrackPath);
           }
           catch
           {
               return false;
           }
       }        

        public void Init(IUserPaths userpath)
        {
            _userPaths = userpath;
        }

        public byte[] ReadAllBytes(string soundtrackId, bool isDefaultSoundtrack)
        {
            try
            {
                string filePath = GetSoundtrackFilePath(SoundtrackPath, soundtrackId);
                // A rejected id or a missing file returns null, which
                // GetSoundtrackFromServerOrCloud takes as its cue to try the cloud.
                if (filePath == null || !File.Exists(filePath))
                {
                    return null;
                }

                return File.ReadAllBytes(filePath);
            }
            catch (Exception ex)
            {
                ILog nLog = ServiceLocator.Current.GetInstance<ILog>();
                nLog.Error(ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// Empty or out-of-folder ids are skipped silently. An existing file is overwritten, and
        /// because there is no try block, write errors reach the caller.
        /// </summary>
        public void SaveSoundtrack(string userId, string imdbId, string soundtrackId, byte[] data, bool isChecked, string comment)
        {
            if (String.IsNullOrEmpty(soundtrackId))
            {
                return;
            }

            string filePath = GetSoundtrackFilePath(SoundtrackPath, soundtrackId);
            if (filePath == null)
            {
                return;
            }

            File.WriteAllBytes(filePath, data);
        }

        /// <summary>
        /// Never throws: errors are logged and swallowed, and a missing file is simply left alone.
        /// </summary>
        public void DeleteIfExists(string soundtrackId)
        {
            try
            {
                if (String.IsNullOrEmpty(soundtrackId))
                {
                    return;
                }

                string filePath = GetSoundtrackFilePath(SoundtrackPath, soundtrackId);
                if (filePath != null && File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                ILog nLog = ServiceLocator.Current.GetInstance<ILog>();
                nLog.Error(ex.Message, ex);
            }
        }

        #region Renvetec Server

        public string GetPersonnalSoundtrackId(string userId, string scraperId)
        {
            Guid userGuid;
            // The user id must parse as a Guid because it is sent as the request's AuthKey.
            // Anything else returns null without a server call.
            if (String.IsNullOrEmpty(userId) || String.IsNullOrEmpty(scraperId) || !Guid.TryParse(userId,out userGuid))
            {
                return null;
            }

            RenvetecClient renvetecClient = new RenvetecClient();
            GetSoundtrackIdRequest request = new GetSoundtrackIdRequest()
            {
                ApiKey = ApiKeys.LocalServer,
                AuthKey = userGuid,
                ScraperId = scraperId,
            };
            GetSoundtrackIdResult result = renvetecClient.GetSoundtrackIdIfExists(request);

            // A null result and a non-success code are handled alike, logged and mapped to null. A
            // failed call and an absent soundtrack therefore both reach callers as null.
            if (result == null || result.ErrorCode != ErrorCode.Success)
            {
                ILog nLog = ServiceLocator.Current.GetInstance<ILog>();
                nLog.Error("RenvetecClient.GetSoundtrackIdIfExist for user : "+ userId + " and scraperId : " + scraperId+ " failed");

                return null;
            }
            return result.SoundtrackId;
        }

        public string GetDefaultSoundtrackId(string scraperId)
        {
            if (String.IsNullOrEmpty(scraperId))
            {
                return null;
            }

            RenvetecClient renvetecClient = new RenvetecClient();
            GetDefaultSoundtrackIdRequest request = new GetDefaultSoundtrackIdRequest()
            {
                ApiKey = ApiKeys.LocalServer,
                ScraperId = scraperId,
            };
            GetDefaultSoundtrackIdResult result = renvetecClient.GetDefaultSoundtrackId(request);

            // Uses the same failure handling as the personal lookup: it logs and returns null.
            if (result == null || result.ErrorCode != ErrorCode.Success)
            {
                ILog nLog = ServiceLocator.Current.GetInstance<ILog>();
                nLog.Error("RenvetecClient.GetDefaultSoundtrackId for scraperId : " + scraperId + " failed");

                return null;
            }
            return result.DefaultSoundtrackId;
        }

        public ErrorCode DeletePersonalSoundtrack(string soundtrackId)
        {
            if (String.IsNullOrEmpty(soundtrackId))
            {
                return ErrorCode.Error;
            }

            RenvetecClient renvetecClient = new RenvetecClient();
            // The cloud copy is removed first. The local file is deleted only after the server
            // reports success, so a failed remote delete leaves both copies in place.
            DeletePersonalSoundtrackOnCloudResult result = renvetecClient.DeletePersonnalSoundtrackOnCloud(soundtrackId);

            if (result == null || result.ErrorCode != ErrorCode.Success)
            {
                ILog nLog = ServiceLocator.Current.GetInstance<ILog>();
                nLog.Error("RenvetecClient.DeletePersonalSoundtrackOnCloudResult for soundtrackId : " + soundtrackId + " failed");

                return ErrorCode.Error;
            }
            DeleteIfExists(soundtrackId);
            return result.ErrorCode;
        }

        #endregion
    }
}
