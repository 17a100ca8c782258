/*
 * Outcome of resolving or mounting a location: an error code, the path reached, and an optional
 * OnDispose callback that Dispose runs to release whatever the mount holds open.
 */
using System;

namespace Renvetec.BusinessLayer.PathHelpers
{
    public class MountResult : IDisposable
    {
        public Action OnDispose;

        public MountErrorCode MountErrorCode { get; set; }
        public string MountedPath { get; set; }

        public void Dispose()
        {
            if (OnDispose != null)
            {
                OnDispose();
            }
        }

        /// <summary>
        /// Takes over the source's callback and clears it there, so only this instance runs it when
        /// disposed.
        /// </summary>
        public void CopyFrom(MountResult mounthResult)
        {
            // A null source only marks failure; MountedPath and OnDispose keep their current
            // values.
            if (mounthResult == null)
            {
                MountErrorCode = MountErrorCode.Failed;
                return;
            }

            MountErrorCode = mounthResult.MountErrorCode;
            MountedPath = mounthResult.MountedPath;
            OnDispose = mounthResult.OnDispose;
            mounthResult.OnDispose = null;
        }

        
    }
}
