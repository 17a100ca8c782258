/*
 * Reply with an ErrorCode and episodes packed into one ListEpisodes string rather than an array.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class ListEpisodeFromHashResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string ListEpisodes { get; set; }
    }
}
