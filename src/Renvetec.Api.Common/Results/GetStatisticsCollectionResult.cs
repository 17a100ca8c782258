/*
 * Collection statistics as integer counts for movies, TV shows, seasons, episodes, sagas, and
 * movies in 4k and 3d categories, beside an ErrorCode. Each count is a plain int, so a count the
 * sender never sets reads as 0.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetStatisticsCollectionResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public int MovieCount { get; set; }

        [DataMember]
        public int TvShowsCount { get; set; }

        [DataMember]
        public int SeasonsCount { get; set; }

        [DataMember]
        public int EpisodesCount { get; set; }

        [DataMember]
        public int SagasCount { get; set; }

        [DataMember]
        public int MoviesInCategories4kCount { get; set; }

        [DataMember]
        public int MoviesInCategories3dCount { get; set; }


    }
}
