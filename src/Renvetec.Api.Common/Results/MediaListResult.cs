/*
 * MediaListResult returns MediaToCheck entries, each a Guid, a path string and an IsDisabled flag,
 * with an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class MediaListResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public MediaToCheck[] Medias { get; set; }
    }

    [DataContract]
    public class MediaToCheck
    {
        [DataMember]
        public System.Guid Id { get; set; }

        [DataMember]
        public string Path { get; set; }

        /// <summary>
        /// A bool, so an entry sent without it reads as false.
        /// </summary>
        [DataMember]
        public bool IsDisabled { get; set; }
    }
}
