/*
 * Reply with an IsValid flag for tested credentials, false by default, and an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class TestCredentialResult : IResult
    {
        [DataMember]
        public bool IsValid { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
