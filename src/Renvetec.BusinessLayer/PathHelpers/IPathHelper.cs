/*
 * Contract that resolves database paths against a Repository into folders, relative paths and
 * mount results. It also mounts folders and locates removable devices by storage id.
 */
using RenvetecFramework = Renvetec.Framework;
using RenvetecModels = Renvetec.Models;
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.PathHelpers
{
    public interface IPathHelper
    {
        RenvetecModels.Folder GetFolderFromDatabasePath(string databasePath, Repository repository);

        MountResult GetContextualFolderPath(RenvetecModels.Folder folder);

        MountResult GetContextualMediaPath(string databasePath, Repository repository);

        string LookForRemovableDevice(string folderPath, System.Guid storageId);

        string GetFakePath(string databasePath);

        MountResult Mount(RenvetecModels.Folder folder);

        string GetRelativeDatabasePath(string databasePath, Repository repository);
    }

    /// <summary>
    /// Outcomes of a mount attempt. Failed is the first member, so it is value zero and the result
    /// of default(MountErrorCode).
    /// </summary>
    public enum MountErrorCode
    {
        Failed,
        Mounted,
        BadCredentials,
        BadHostName,
        BadSharedFolder
    }

}
