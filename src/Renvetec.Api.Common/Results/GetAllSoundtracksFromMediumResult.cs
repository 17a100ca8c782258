/*
 * Reply giving a medium's soundtracks as one DefaultSoundtrack and a list of the others, with an
 * ErrorCode.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetAllSoundtracksFromMediumResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public Soundtrack DefaultSoundtrack { get; set; }

        [DataMember]
        public List<Soundtrack> OtherSoundtracks { get; set; }
    }
}
