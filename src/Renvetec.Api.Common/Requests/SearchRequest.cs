/*
 * Request carrying the ApiKey and AuthKey guids, a collection, a SearchType, the search word and
 * an IsParentalControlActive flag.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SearchRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public SearchType Type { get; set; }
        public string Word { get; set; }
        public bool IsParentalControlActive { get; set; }
    }
}
