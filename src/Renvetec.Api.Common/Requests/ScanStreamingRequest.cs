/*
 * Names one collection, with the authentication and API keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ScanStreamingRequest : IRequest
    {
        public Guid AuthKey { get; set; }
        public Guid ApiKey { get; set; }
        public string Collection { get; set; }
    }
}
