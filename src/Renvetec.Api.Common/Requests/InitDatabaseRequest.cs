/*
 * Request carrying the ApiKey and AuthKey guids, a collection, an email, a language and the alias
 * for the collection.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class InitDatabaseRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public string Email { get; set; }
        public string Language { get; set; }
        public string Alias { get; set; }
    }
}
