/*
 * Reply with an ErrorCode and a list of regex pattern strings, null unless set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetImdbRegexResult:IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public List<string> Regex { get; set; }
    }
}
