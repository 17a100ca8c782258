/*
 * SoundtrackEntryWithId ties a SoundtrackId to an item through ImdbId, TmdbId, TvdbId and
 * ZMediaDbId strings plus its ItemType; the result returns an array of these with an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class SoundtrackEntryWithId
    {
        [DataMember]
        public string ImdbId { get; set; }

        [DataMember]
        public string TmdbId { get; set; }

        [DataMember]
        public string TvdbId { get; set; }

        /// <summary>
        /// A string here, whereas GetIdsFromItemIdResult carries ZMediaDbId as int?, so values must
        /// be converted when moving between them.
        /// </summary>
        [DataMember]
        public string ZMediaDbId { get; set; }

        [DataMember]
        public ItemType ItemType { get; set; }

        [DataMember]
        public string SoundtrackId { get; set; }
    }

    [DataContract]
    public class GetNewSoundtracksForUserResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public SoundtrackEntryWithId[] ListNewSoundtrack { get; set; }
    }
}
