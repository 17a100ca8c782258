/*
 * Reply with an ErrorCode and an array of NAS.RipsInProgress entries.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetRipsInProgressResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public NAS.RipsInProgress[] Rips { get; set;}
    }
}
