/*
 * Path helper that resolves nothing: its media and mount methods return a Failed MountResult with
 * no path and its removable-device search returns null, so any resolution through it ends in
 * MountErrorCode.Failed.
 */
using System;
using Microsoft.Practices.ServiceLocation;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.PathHelpers
{
    public class CloudPathHelper : AbstractPathHelper
    {
        public override MountResult GetContextualMediaPath(string databasePath, Repository repository)
        {
            return new MountResult
            {
                MountErrorCode = MountErrorCode.Failed,
                MountedPath = null,
            };
        }

        public override string LookForRemovableDevice(string folderPath, Guid storageId)
        {
            return null;
        }

        /// <returns>mounted path</returns>
        public override MountResult Mount(Folder folder)
        {
            return new MountResult
            {
                MountErrorCode = MountErrorCode.Failed,
                MountedPath = null,
            };
        }
    }
}
