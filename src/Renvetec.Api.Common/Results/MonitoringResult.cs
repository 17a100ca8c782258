/*
 * Reply with a CPU usage figure as a float and an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class MonitoringResult : IResult
    {

        [DataMember]
        public float CPUPercent { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
