/*
 * Carries only the authentication and API keys, with no other parameters.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class CollectionsFromCloudRequest : IRequest
    {
        public Guid AuthKey { get; set; }
        public Guid ApiKey { get; set; }
    }
}
