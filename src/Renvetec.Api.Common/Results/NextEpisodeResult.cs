/*
 * Reply with an ErrorCode and a Button for the next episode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class NextEpisodeResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public Button NextEpisode { get; set; }
    }
}
