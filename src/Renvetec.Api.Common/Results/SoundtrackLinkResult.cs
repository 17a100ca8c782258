/*
 * Reply with a download URI as a string and an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class SoundtrackLinkResult : IResult
    {
        [DataMember]
        public string DownloadUri { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
