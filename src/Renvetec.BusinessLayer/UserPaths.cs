/*
 * Builds the file-system locations the server uses for shared folders and per-user data.
 * RenvetecData picks a data root from the runtime type reported by RenvetecController, and static
 * members look it up again on every read. Each constructor call copies the root into a static
 * field, and the per-user properties read that field. Per-user paths nest as
 * root/userId/collection, and GetIds and GetCollections scan that layout back. Several members
 * catch failures, log them through the service locator's ILog, and return null instead of
 * throwing.
 */
namespace Renvetec.BusinessLayer
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Mono.Unix;

    using Microsoft.Practices.ServiceLocation;

    using Renvetec.Common;
    using Renvetec.DataAccessLayer.Repositories;
    using ServiceStack.Logging;

    using ServerRuntimeType = Renvetec.Api.Common.UdpMessage.ServerRuntimeType;

    public class UserPaths : IUserPaths
    {
        #region fields

        /// <summary>
        /// Shared by every instance: the per-user properties read it, and the Plex branch of
        /// RenvetecData returns it, so for Plex it must be assigned through the setter first.
        /// </summary>
        private static string _renvetecData;
        private readonly string _collection;

        #endregion

        #region ctor

        public UserPaths(Guid userId, string collection = null)
        {
            this.UserId = userId;
            // A blank or whitespace name falls back to "Default", so new UserPaths(id, " ") points
            // at root/id/Default.
            this._collection = string.IsNullOrWhiteSpace(collection) ? UserPaths.DefautCollectionName : collection;
            // Refreshes the root for all instances, not just this one; assigning the field
            // directly skips the setter, so no trailing backslash is added here.
            UserPaths._renvetecData = UserPaths.RenvetecData;
        }

        #endregion

        #region public properties

        public string Collection
        {
             get { return _collection; }
        }

        public bool UseReferenceDatabaseFromBlob
        {
            // Reads a static flag, so setting GetReferenceDatabaseFromBlob changes the answer for
            // every instance at once.
            get { return GetReferenceDatabaseFromBlob; }
        }

        public static bool GetReferenceDatabaseFromBlob { get; set; }

        public static string CachePath
        {
            get
            {
                var cachePath = Path.Combine(RenvetecData, "Cache");
                // A failure to create the folder is only logged; the path is returned whether or
                // not the folder exists.
                try
                {
                    if (!Directory.Exists(cachePath))
                    {
                        Directory.CreateDirectory(cachePath);
                    }
                }
                catch (Exception e)
                {
                    ServiceLocator.Current.GetInstance<ILog>().Error(e.Message, e);
                }
                return cachePath;
            }
        }

        public static string MountTarget
        {
            get
            {
                var cachePath = Path.Combine(UserPaths.RenvetecData, "Volumes");
                // Same pattern as CachePath: a failed creation is logged and the path is still
                // returned.
                try
                {
                    if (!Directory.Exists(cachePath))
                        Directory.CreateDirectory(cachePath);
                }
                catch (Exception e)
                {
                    ServiceLocator.Current.GetInstance<ILog>().Error(e.Message, e);
                }

                return cachePath;
            }
        }

        public string DatabasePath
        {
            // For example, root/3f.../Default/database.db; GetCollections uses this same file name
            // to decide which folders are collections.
            get { return Path.Combine(this.CollectionPath, "database.db"); }
        }

        public string AliasPath
        {
            get { return Path.Combine(this.CollectionPath, "alias.txt"); }
        }

        public string LicencePath
        {
            // Sits directly in the user folder rather than in CollectionPath, so all of a user's
            // collections share one licence file.
            get { return Path.Combine(_renvetecData, this.UserId.ToString(), "Licence.lic"); }
        }

        public string CollectionPath
        {
            get
            {
                // Uses the cached field, not the RenvetecData getter, so the result reflects the
                // root as of the latest constructor or setter call.
                return Path.Combine(_renvetecData, this.UserId.ToString(), this._collection);
            }
        }

        public string SoundtrackPath
        {
            get
            {
                return Path.Combine(UserPaths._renvetecData, this.UserId.ToString(), "Soundtracks");
            }
        }

        public string AnimatedBackgroundPath
        {
            get
            {
                return Path.Combine(UserPaths._renvetecData, this.UserId.ToString(), "AnimatedBackgrounds");
            }
        }

        public static string RenvetecConfiguration
        {
            get
            {
                return Path.Combine(UserPaths.RenvetecData, "Configuration.xml");
            }
        }

        public static string RenvetecWatch
        {
            get
            {
                return Path.Combine(UserPaths.RenvetecData, "RenvetecWatch.txt");
            }
        }

        public static string AutoripData
        {
            get
            {
                try
                {
                    var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    folder = Path.Combine(folder, "AutoRip");

                    // Unlike the other folders, this one is never created; null means it is absent
                    // or the lookup failed.
                    if (!Directory.Exists(folder))
                        return null;
                    return folder;

                }
                catch (Exception e)
                {
                    ServiceLocator.Current.GetInstance<ILog>().Error(e.Message, e);
                }


                return null;
            }
        }

        public static string RenvetecData
        {
            get
            {
                try
                {
                    ServerRuntimeType type = RenvetecController.ServerRuntimeType;

                    switch (type)
                    {
                        case ServerRuntimeType.OsxApp:
                        case ServerRuntimeType.Mono:
                            // Both runtime types probe NAS volume layouts for the data folder.
                            return SynoAsusGetUserData();
                        case ServerRuntimeType.Docker:
                            // A fixed container path, returned without checking or creating it.
                            return "/app/data/";
                        case ServerRuntimeType.Twonky:
                        case ServerRuntimeType.Unknown:
                        default:
                            
                            // Used for Twonky, Unknown and any unlisted type; the folder is
                            // created on first use.
                            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Renvetec");
                            if (!Directory.Exists(path))
                                Directory.CreateDirectory(path);
                            return path;

                        case ServerRuntimeType.Plex:

                            // Plex supplies the root through the setter; if it was never set, the
                            // exception below is caught, logged, and the getter returns null.
                            if (_renvetecData != null)
                            {
                                if (!Directory.Exists(_renvetecData))
                                {
                                    Directory.CreateDirectory(_renvetecData);
                                }
                                return _renvetecData;
                            }
                            else
                                throw new Exception("Error, FilePath empty");
                    }
                }
                catch (Exception e)
                {
                    ServiceLocator.Current.GetInstance<ILog>().Error(e.Message, e);
                }

                return null;
            }

            set
            {
                _renvetecData = value;
                if (_renvetecData == null)
                    return;
                // Normalises to a trailing backslash, e.g. "C:\Data" becomes "C:\Data\"; assigning
                // null clears the root.
                if (!_renvetecData.EndsWith("\\"))
                    _renvetecData += "\\";
            }
        }

        private static string SynoAsusGetUserData()
        {
            // Asus
            const string pathSuffix = "/Renvetec-Server/renvetec";

            // Takes the first of /volume1 through /volume10 that already holds the Renvetec
            // folder, in that order.
            var volume = new[]
            {
                "/volume1",
                "/volume2",
                "/volume3",
                "/volume4",
                "/volume5",
                "/volume6",
                "/volume7",
                "/volume8",
                "/volume9",
                "/volume10",
            }.FirstOrDefault(k => Directory.Exists(k + pathSuffix));

            if (!string.IsNullOrEmpty(volume))
            {
                return volume + pathSuffix;
            }
            else
            {
                // Syno
                var packageName = "RenvetecServer";
                // Resolves the package's target link to its real location, so the first path
                // segment names the volume the package was installed on.
                var serverPath = UnixPath.GetRealPath(string.Format("/var/packages/{0}/target", packageName));

                // For example, "/volume2/@appstore/RenvetecServer" yields "volume2", so the data
                // folder becomes "/volume2/Renvetec-Server/renvetec".
                var dataFolder = serverPath.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                if (string.IsNullOrEmpty(dataFolder))
                    return null;

                volume = string.Format("/{0}{1}", dataFolder, pathSuffix);

                if (!Directory.Exists(volume))
                    Directory.CreateDirectory(volume);

                return volume;
            }
        }

        public static string RenvetecExePath
        {
            get
            {
                // Going through Uri.LocalPath turns the assembly location into a plain local path
                // before its directory is taken.
                Uri u = new Uri(Assembly.GetExecutingAssembly().Location);
                return Path.GetDirectoryName(u.LocalPath);
            }
        }

        #endregion

        #region public read only properties

        public Guid UserId { get; private set; }

        public static string DefautCollectionName { get { return "Default"; } }

        public object CollectionAlias
        {
            get
            {
                try
                {
                    // The file text is returned as-is, including any trailing newline; any read
                    // failure, such as a missing alias.txt, gives "Default".
                    return File.ReadAllText(this.AliasPath);
                }
                catch (Exception)
                {
                    return DefautCollectionName;
                }
            }
        }

        #endregion

        #region public functions

        public static string[] GetCollections(Guid userId)
        {
            var userPath = Path.Combine(UserPaths.RenvetecData, userId.ToString());
            try
            {
                // Creating the user folder on demand means a new user gets an empty array instead
                // of an error.
                if(!Directory.Exists(userPath))
                    Directory.CreateDirectory(userPath);
                var folders = Directory.GetDirectories(userPath);
                var existingCollections = new List<string>();
                // Only subfolders that hold database.db count, and their folder names are
                // returned; for example, root/id/Default/database.db gives "Default".
                foreach (var h in folders)
                    if(File.Exists(Path.Combine(h, "database.db")))
                        existingCollections.Add(Path.GetFileName(h));
                return existingCollections.ToArray();
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(e.Message, e);
            }

            // The null result here means the scan failed, as distinct from an empty array, which
            // means no collections.
            return null;
        }

        public static List<Guid> GetIds()
        {
            var profileIds = new List<Guid>();
            try
            {
                if (!Directory.Exists(UserPaths.RenvetecData))
                    Directory.CreateDirectory(UserPaths.RenvetecData);

                foreach (var path in Directory.GetDirectories(UserPaths.RenvetecData))
                {
                    char sep;
                    // The separator is chosen from the path itself, so both
                    // "C:\...\Renvetec\3f..." and "/app/data/3f..." give the last segment.
                    if (path.Contains('\\'))
                        sep = '\\';
                    else
                        sep = '/';
                    string subpath = path.Substring(path.LastIndexOf(sep) + 1);

                        Guid id;
                        // Folders that are not GUIDs, such as Cache and Volumes under the same
                        // root, are skipped.
                        if (Guid.TryParse(subpath, out id))
                            profileIds.Add(id);
                }

                return profileIds;
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(e.Message, e);
            }

            // On failure, callers get null rather than the partial list gathered so far.
            return null;
        }

        #endregion
    }
}
