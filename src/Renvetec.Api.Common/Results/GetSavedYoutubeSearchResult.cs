/*
 * Reply with an array of YoutubeVideoStatus entries and an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetSavedYoutubeSearchResult : IResult
    {
        [DataMember]
        public YoutubeVideoStatus[] Status { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
