/*
 * Reply with an ErrorCode and an array of MediaPathHash entries for TV show episodes.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetAllPathHashTvShowsEpisodeResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public MediaPathHash[] TvShowsPathHash { get; set; }
    }
}
