/*
 * Reply with an ErrorCode and the default soundtrack id as a string.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetDefaultSoundtrackIdResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string DefaultSoundtrackId { get; set; }
    }
}
