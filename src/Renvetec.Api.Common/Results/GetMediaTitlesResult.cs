/*
 * Reply with an ErrorCode and an array of title strings.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetMediaTitlesResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string[] Titles { get; set; }
    }
}
