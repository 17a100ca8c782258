/*
 * Reply with an ErrorCode and a TechnicalInfo object.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetTrueMediaInfoResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public TechnicalInfo TechnicalInfo { get; set; }
    }
}
