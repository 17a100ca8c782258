/*
 * Carries only the API and authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class RolesRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
    }
}
