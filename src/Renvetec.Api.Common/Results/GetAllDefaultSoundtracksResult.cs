/*
 * Reply listing default soundtracks as a List of Soundtrack objects, together with an ErrorCode.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetAllDefaultSoundtracksResult : IResult
    {
        [DataMember]
        public List<Soundtrack> Soundtracks { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
