/*
 * Request carrying the ApiKey and AuthKey guids, a collection, an email and a ForceMigration flag.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class CheckDatabaseRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public string Email { get; set; }
        public bool ForceMigration { get; set; }
    }
}
