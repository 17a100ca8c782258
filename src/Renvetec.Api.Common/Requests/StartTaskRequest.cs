/*
 * Starts one task of a given TaskType on a named collection, with both keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class StartTaskRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public TaskType TaskType { get;	 set; }
    }
}
