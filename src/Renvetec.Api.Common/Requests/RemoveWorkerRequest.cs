/*
 * Identifies the worker to remove by its Guid, with the API and authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class RemoveWorkerRequest : IRequest
    {
        public Guid GuidWorkerId { get; set; }
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
    }
}
