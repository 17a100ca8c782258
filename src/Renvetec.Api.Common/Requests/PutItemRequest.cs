/*
 * Request carrying the ApiKey and AuthKey guids, a collection, a date held as a string, a PutItem,
 * a PutVideo and a raw Json string.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class PutItemRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public string DateTime { get; set; }
        public PutItem PutItem { get; set; }
        public PutVideo PutVideo { get; set; }
        public string Json { get; set; }
    }
}
