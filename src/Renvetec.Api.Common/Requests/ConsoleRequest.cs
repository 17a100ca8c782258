/*
 * Request carrying the ApiKey and AuthKey guids and one Command string.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ConsoleRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Command { get; set; }
    }
}
