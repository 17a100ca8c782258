/*
 * Reply with an ErrorCode and a TokenDetails object; not declared as an IResult.
 */
using Renvetec.Api.Common.Containers;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetTokenDetailsMonitoringResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public TokenDetails TokenDetails { get; set; }
    }
}
