/*
 * Data contract reply for setting a saved YouTube search; only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class SetSaveYoutubeSearchResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
