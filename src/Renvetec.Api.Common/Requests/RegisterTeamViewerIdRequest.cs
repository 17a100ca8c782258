/*
 * Sends a token and the value held in TeamviewerId, both as strings, with the API and
 * authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class RegisterTeamViewerIdRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Token { get; set; }
        public string TeamviewerId { get; set; }
    }
}
