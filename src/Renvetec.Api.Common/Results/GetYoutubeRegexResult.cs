/*
 * Reply with an ErrorCode and three regex strings named DataRegex, TitleRegex and VideoRegex, each
 * sent as plain text.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetYoutubeRegexResult:IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string DataRegex { get; set; }

        [DataMember]
        public string TitleRegex { get; set; }

        [DataMember]
        public string VideoRegex { get; set; }
    }
}
