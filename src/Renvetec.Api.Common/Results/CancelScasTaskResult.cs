/*
 * Data contract reply with an ErrorCode as its one serialized member.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class CancelScasTaskResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
