/*
 * Registers a user email for a named beta program, with the API and authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class RegisterBetaRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string BetaProgram { get; set; }
        public string UserMail { get; set; }
    }
}
