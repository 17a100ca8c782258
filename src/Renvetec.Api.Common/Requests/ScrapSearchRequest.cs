/*
 * Request carrying the ApiKey and AuthKey guids, a collection, an ItemType, and ById and ByTitle
 * strings to search with.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ScrapSearchRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public ItemType ItemType { get; set; }
        public string ById { get; set; }
        public string ByTitle { get; set; }
    }
}
