/*
 * Reply with an ErrorCode and a JWT passed on as a plain string.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class TvdbJwtTokenResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string JwtToken { get; set; }
    }
}
