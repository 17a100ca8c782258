/*
 * Data contract reply pairing an array of Group entries with an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class AllActivatedGroupResult : IResult
    {
        [DataMember]
        public Group[] ListGroup { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
