/*
 * Reply with an ErrorCode and an array of MediaPathHash entries for movies.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetAllPathHashMoviesResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public MediaPathHash[] MoviesPathHash { get; set; }
    }
}
