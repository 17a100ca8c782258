/*
 * Reply with an ErrorCode and an IP address as a plain string.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetIpAzureResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string Ip { get; set; }
    }
}
