/*
 * Reply with an ErrorCode and two TranslateInfo arrays, the second named for English.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetTranslateResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public TranslateInfo[] TranslateInfos { get; set; }
        
        [DataMember]
        public TranslateInfo[] TranslateInfosEnglish { get; set; }

    }
}
