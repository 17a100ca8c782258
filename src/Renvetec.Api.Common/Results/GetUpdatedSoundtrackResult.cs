/*
 * Reply telling whether a new soundtrack was found, with its SoundtrackId, ButtonRefresh entries
 * and an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetUpdatedSoundtrackResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public bool NewSoundtrackFound { get; set; }

        [DataMember]
        public string SoundtrackId { get; set; }

        [DataMember]
        public ButtonRefresh[] ButtonsToRefresh { get; set; }
    }
}
