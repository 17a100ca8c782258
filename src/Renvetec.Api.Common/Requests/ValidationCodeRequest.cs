/*
 * Sends an email and a code as strings, with the API and authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ValidationCodeRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Email { get; set; }
        public string Code { get; set; }
    }
}
