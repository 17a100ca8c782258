/*
 * Plain class, not an IRequest, holding an ApiKey and a TaskTable string.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetScraperTasksCountMonitoringRequest
    {
        public Guid ApiKey
        {
            get;
            set;
        }

        public string TaskTable { get; set; }
    }
}
