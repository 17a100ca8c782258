/*
 * Reply with an ErrorCode and media data as one CSV string named Data.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetMediaCsvResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string Data { get; set; }
    }
}
