/*
 * Carries a second, third-party API key in addition to the caller's own API and authentication
 * keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class CheckThirdPartyRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public Guid ThirdPartyApiKey { get; set; }
    }

}
