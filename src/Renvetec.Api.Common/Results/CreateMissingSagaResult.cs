/*
 * Serialized reply holding only an ErrorCode, with no further data.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class CreateMissingSagaResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
