/*
 * Reply to a mount: a mount-specific error code as a string, the mounted path, and the general
 * ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class ServerMountResult : IResult
    {
        [DataMember]
        public string MountErrorCode { get; set; }

        [DataMember]
        public string MountedPath { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
