/*
 * Data contract reply for a version download; only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class DownloadVersionResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
