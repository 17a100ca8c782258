/*
 * Request carrying only the two guids, ApiKey and AuthKey.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SharesRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
    }
}
