/*
 * Passes a port number as an int, which is 0 unless the sender sets it.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class RestartRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public int Port { get; set; }
    }
}
