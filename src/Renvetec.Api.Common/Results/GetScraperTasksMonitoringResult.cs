/*
 * Reply with an ErrorCode and an array of TaskItemInfo; not declared as an IResult.
 */
using Renvetec.Api.Common.Containers;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetScraperTasksMonitoringResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public TaskItemInfo[] Tasks { get; set; }
    }
}
