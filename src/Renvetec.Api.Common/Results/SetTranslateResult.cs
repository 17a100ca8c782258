/*
 * Reply to a translation submission with an ErrorCode and the BestTranslation string.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class SetTranslateResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
        [DataMember]
        public string BestTranslation { get; set; }
    }
}
