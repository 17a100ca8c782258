/*
 * Data contract reply giving a beta state as free text alongside an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class BetaStateResult : IResult
    {
        [DataMember]
        public string State { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
