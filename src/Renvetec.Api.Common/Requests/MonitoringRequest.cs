/*
 * Carries only the API key and the authentication key.
 */
using System;

namespace Renvetec.Api.Common.Requests {
    public class MonitoringRequest : IRequest {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; } 
    }
}
