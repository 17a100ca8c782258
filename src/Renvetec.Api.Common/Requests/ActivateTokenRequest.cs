/*
 * Request body carrying the ApiKey and AuthKey guids, a token string and an optional device guid.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ActivateTokenRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Token { get; set; }
        public Guid? DeviceId { get; set; }
    }
}
