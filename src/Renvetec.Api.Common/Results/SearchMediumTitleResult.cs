/*
 * Reply with an ErrorCode and a medium title found by a search, as a string.
 */
using System.Runtime.Serialization;


namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class SearchMediumTitleResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string MediumTitle { get; set; }
    }
}
