/*
 * Reply carrying an ErrorCode and the background content as the BytesInBase64 string.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetAnimatedBackgroundResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
        
        [DataMember]
        public string BytesInBase64 { get; set; }
    }
}
