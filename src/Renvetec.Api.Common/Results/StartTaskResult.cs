/*
 * Data contract reply for starting a task; only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class StartTaskResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
