/*
 * Reply with an ErrorCode and an item's title as a string.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class TitleByItemIdResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string Title { get; set; }
    }
}
