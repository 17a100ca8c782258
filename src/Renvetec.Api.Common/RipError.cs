/*
 * Result codes for a rip operation, where zero is success and each nonzero value marks a distinct
 * failure case.
 */
using System.Runtime.Serialization.Json;

namespace Renvetec.Api.Common
{
    public enum RipError
    {
        /// <summary>
        /// Explicit numbers keep each code fixed even if members are reordered.
        /// </summary>
        Success      = 0,
        Failed       = 1,
        RipTooLong   = 2,
        UnknowUI     = 3,
        DriveNotReady = 4,
        ErrorWriting = 5,
        NoDiskInfoFound = 6,
        InvalidFileHandle = 7,
        NoAudioTrackFound = 8,
        SomeTrackFailed = 9,
    };
}
