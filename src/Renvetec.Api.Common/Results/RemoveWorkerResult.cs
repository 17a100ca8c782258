/*
 * Data contract reply for removing a worker; only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class RemoveWorkerResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
