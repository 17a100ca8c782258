/*
 * Carries a scraper id, a hash and the item type, together with the API and authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ConsiderAutoChoiceRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string IdScraper { get; set; }
        public string Hash { get; set; }
        public ItemType ItemType { get; set; }
    }
}
