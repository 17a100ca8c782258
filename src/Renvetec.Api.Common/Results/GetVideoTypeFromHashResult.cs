/*
 * Reply with an ErrorCode and the MediaType found for a hash.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetVideoTypeFromHashResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public MediaType Type { get; set; }
    }
}
