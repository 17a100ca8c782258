/*
 * Names a target drive as a string, with the API and authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests {
    public class EjectDriveRequest : IRequest {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Target { get; set; }
    }
}
