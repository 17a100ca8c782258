/*
 * Passes a NAS token string alongside the API and authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ConfigureNasRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string RenvetecNasToken { get; set; }
    }
}
