/*
 * Shared logic for turning stored media paths into paths usable on the current machine. A stored
 * path is either "<storageId>relative" for a folder on removable storage, the prefix that
 * CalcPrefix builds, or a UNC path under a configured folder's Path. GetFolderFromDatabasePath
 * matches either form against the folders from the settings repository. GetContextualFolderPath
 * then picks the platform step: a removable-device search when the folder has a StorageId,
 * otherwise Mount when it has a Host. Subclasses supply those steps and GetContextualMediaPath,
 * which joins the resolved folder location with the relative part of the stored path.
 */
using System;
using Microsoft.Practices.ServiceLocation;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using IOPath=System.IO.Path;
namespace Renvetec.BusinessLayer.PathHelpers
{
    public abstract class AbstractPathHelper : IPathHelper
    {
        public abstract MountResult GetContextualMediaPath(string databasePath,Repository repository);
        public abstract string LookForRemovableDevice(string folderPath, Guid storageId);
        public abstract MountResult Mount(Folder folder);
        /// <summary>
        /// Returns the configured folder a stored path belongs to, or null when the path is null,
        /// matches no folder, or has neither a "&lt;" nor a "\\" prefix.
        /// </summary>
        public Folder GetFolderFromDatabasePath(string databasePath,Repository repository)
        {
            if (databasePath == null)
            {
                return null;
            }

            if (databasePath.StartsWith("<"))
            {
                // For "<guid>\Movies\a.mkv" the split drops the empty leading piece and gives
                // ["guid", "\Movies\a.mkv"].
                string[] buf = databasePath.Split(new[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);

                // Input of only "<" or "<>" leaves buf empty, so buf[0] throws; that and any
                // repository failure end in the catch and give null.
                try
               {
                    foreach (Folder folder in repository.SettingsRepository.GetFolders())
                    {

                        // Guid.ToString() uses the same default format that CalcPrefix writes
                        // between the angle brackets, so a path built from a folder's prefix
                        // matches that folder here.
                        if (folder.StorageId.ToString() == buf[0])
                        {
                            return folder;
                        }
                    }
                }
                catch (Exception)
                {
                        return null;
                }

                return null;
            }

            if (databasePath.StartsWith(@"\\"))
            {
                foreach (Folder folder in repository.SettingsRepository.GetFolders())
                {
                    // Folders are tried in repository order and the first one containing the path
                    // wins.
                    if (IsFileBelowDirectory(databasePath, folder.Path, @"\"))
                    {
                        return folder;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Adds the separator to the directory when missing, so "\\nas\video" matches
        /// "\\nas\video\a.mkv" but not "\\nas\videos\a.mkv".
        /// </summary>
        private static bool IsFileBelowDirectory(string fileInfo, string directoryInfo, string separator)
        {
            string directory = string.Format("{0}{1}", directoryInfo, (directoryInfo.EndsWith(separator)) ? "" : separator);
            return fileInfo.StartsWith(directory);
        }

        /// <summary>
        /// Wraps the value in single quotes for a POSIX shell, rewriting each ' as '\'' and
        /// escaping double quotes because the callers embed the whole command inside sh -c "...";
        /// for example a'b becomes 'a'\''b'. Null becomes ''.
        /// </summary>
        protected static string QuoteShellArgument(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "'\\''").Replace("\"", "\\\"") + "'";
        }

        public MountResult GetContextualFolderPath(Folder folder)
        {
            MountResult mountResult = new MountResult
            {
                MountErrorCode = MountErrorCode.Failed,
                MountedPath = null,
            };

            if (folder == null)
            {
                return mountResult;
            }

            // A folder with a StorageId is only searched for on removable devices; when that
            // search fails the result is Failed and Mount is not tried.
            if (folder.StorageId != Guid.Empty)
            {
                string folderInRemovableDevice = LookForRemovableDevice(folder.Path, folder.StorageId);
                if (folderInRemovableDevice != null)
                {
                    return new MountResult
                    {
                        MountedPath = folderInRemovableDevice,
                        MountErrorCode = MountErrorCode.Mounted,
                    };
                }
            }
            else if(folder.Host != null)
            {
                return Mount(folder);
            }

            return mountResult;
        }

        /// <summary>
        /// Strips the "&lt;storageId&gt;" prefix when the path splits into exactly two pieces; any
        /// other input, including "&lt;id&gt;" alone or a UNC path, comes back unchanged.
        /// </summary>
        public string GetFakePath(string databasePath)
        {
            if (databasePath == null)
            {
                return null;
            }

            if (databasePath.StartsWith("<"))
            {
                string[] buf = databasePath.Split(new[] {'<', '>'}, StringSplitOptions.RemoveEmptyEntries);
                if (buf.Length == 2)
                {
                    return buf[1];
                }
            }

            return databasePath;
        }

        /// <summary>
        /// Expects a non-null folder. Removable-storage folders get "&lt;guid&gt;", other folders
        /// their own Path.
        /// </summary>
        public static string CalcPrefix(Folder folder)
        {
            if (folder.StorageId == Guid.Empty)
            {
                return folder.Path;
            }

            return string.Format("<{0}>", folder.StorageId);
        }

        /// <summary>
        /// True when the last path segment, ignoring any extension and case, is VIDEO_TS or BDMV,
        /// the folder names of DVD and Blu-ray disc layouts.
        /// </summary>
        public static bool IsStructure(string folder)
        {
            string name = (IOPath.GetFileNameWithoutExtension(folder) ?? string.Empty).ToUpper();
            return name == "VIDEO_TS" || name == "BDMV";
        }

        /// <summary>
        /// Expects a non-null path. Returns the part after the "&lt;storageId&gt;" prefix, or after
        /// the owning folder's Path; null when no folder matches or the prefixed form does not
        /// split into two pieces.
        /// </summary>
        public string GetRelativeDatabasePath(string databasePath, Repository repository)
        {
            if (databasePath.StartsWith("<"))
            {
                string[] buf = databasePath.Split(new[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);
                if (buf.Length == 2)
                {
                    return buf[1];
                }
            }
            else
            {
                Folder folder = GetFolderFromDatabasePath(databasePath,repository);
                if (folder == null)
                {
                    return null;
                }
                // Folder "\\nas\media" and path "\\nas\media\Films\a.mkv" give "\Films\a.mkv".
                return databasePath.Substring(folder.Path.Length);
            }

            return null;
        }
    }
}
