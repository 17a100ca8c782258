/*
 * IRequest carrying one market item: ProductId, Code, a MarketItemType, an integer Price, the
 * medium's scraper id and ItemType, and a Translations dictionary keyed by string.
 */
using System.Collections.Generic;

namespace Renvetec.Api.Common.Requests
{
    public class CreateOrUpdateMarketItemRequest : IRequest
    {
        public System.Guid ApiKey { get; set; }
        public System.Guid AuthKey { get; set; }

        public System.Guid ProductId { get; set; }

        public string Code { get; set; }

        public MarketItemType MarketItemType { get; set; }

        public int Price { get; set; }
        public string MediumScraperId { get; set; }
        public ItemType MediumType { get; set; }

        public Dictionary<string, string> Translations { get; set; }
    }
}
