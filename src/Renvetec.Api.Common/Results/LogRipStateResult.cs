/*
 * Data contract reply for logging a rip state; only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class LogRipStateResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
