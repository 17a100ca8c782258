/*
 * Asks about versions for an application and a platform, both given as names, with both keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class AvailableVersionRequest : IRequest
    {
        public Guid AuthKey { get; set; }
        public Guid ApiKey { get; set; }
        public string Application { get; set; }
        public string Platform { get; set; }
    }
}
