/*
 * Request carrying the ApiKey and AuthKey guids, a collection and the email to share it with.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ShareWithRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public string Email { get; set; }
    }
}
