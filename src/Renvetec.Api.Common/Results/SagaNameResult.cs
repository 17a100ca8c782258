/*
 * Reply with a saga name string and an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class SagaNameResult : IResult
    {
        [DataMember]
        public string SagaName { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
