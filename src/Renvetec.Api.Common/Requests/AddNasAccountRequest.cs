/*
 * Carries a NAS identifier string together with the API and authentication keys, as an IRequest.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class AddNasAccountRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }

        public string NasId { get; set; }
    }
}
