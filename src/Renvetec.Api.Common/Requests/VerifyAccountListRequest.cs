/*
 * Maps account strings to strings. It carries only an API key, with no authentication key, and it
 * does not implement IRequest.
 */
using System;
using System.Collections.Generic;

namespace Renvetec.Api.Common.Requests
{
    public class VerifyAccountListRequest
    {
        public Guid ApiKey { get; set; }

        public Dictionary<string, string> AccountList { get; set; }
    }
}
