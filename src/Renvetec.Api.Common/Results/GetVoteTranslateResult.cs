/*
 * Reply with an array of TranslateVoteInfo entries and an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetVoteTranslateResult : IResult
    {
        [DataMember]
        public TranslateVoteInfo[] TranslateVoteInfos { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
