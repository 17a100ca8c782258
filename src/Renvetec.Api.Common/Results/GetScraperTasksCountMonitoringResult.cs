/*
 * Reply with an ErrorCode and a task count integer; not declared as an IResult.
 */
using Renvetec.Api.Common.Containers;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetScraperTasksCountMonitoringResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public int TasksCount { get; set; }
    }
}
