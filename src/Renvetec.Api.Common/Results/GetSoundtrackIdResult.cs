/*
 * Reply with an ErrorCode and a soundtrack id string.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetSoundtrackIdResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string SoundtrackId { get; set; }
    }
}
