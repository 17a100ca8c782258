/*
 * Reply with an ErrorCode and the attributed server address as a string.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class ServerAttributionResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string ServerAddress { get; set; }
    }
}
