/*
 * Reply mapping an item to outside identifiers: ZMediaDbId as int?, TmdbId, ImdbId and TheTvdbId
 * as strings, plus an ErrorCode; ZMediaDbId can be null on its own.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetIdsFromItemIdResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public int? ZMediaDbId { get; set; }

        [DataMember]
        public string TmdbId { get; set; }

        [DataMember]
        public string ImdbId { get; set; }

        [DataMember]
        public string TheTvdbId { get; set; }
    }
}
