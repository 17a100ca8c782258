/*
 * Identifies a worker twice, once by Guid and once by a separate string id, with both keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class AddWorkerRequest : IRequest
    {
        public Guid GuidWorkerId { get; set; }
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string IdWorkerAzure { get; set; }
    }
}
