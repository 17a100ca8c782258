/*
 * Data contract reply on server versions: cloud URL, current and available server versions, the
 * MinimumUnityVersion string, a beta flag, CanUpgrade and an ErrorCode. Every version is a plain
 * string, so any ordering or comparison of versions is left to the caller.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class CheckVersionResult : IResult
    {
        [DataMember]
        public string CloudUrl { get; set; }

        [DataMember]
        public string CurrentServerVersion { get; set; }

        [DataMember]
        public string MinimumUnityVersion { get; set; }

        [DataMember]
        public string AvailableServerVersion { get; set; }

        [DataMember]
        public bool IsCurrentServerBeta { get; set; }

        [DataMember]
        public bool CanUpgrade { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
