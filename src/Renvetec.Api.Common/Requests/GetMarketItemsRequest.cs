/*
 * IRequest with Start and End integers and a MarketItemType held as a plain int, not the
 * MarketItemType type used by CreateOrUpdateMarketItemRequest.
 */
namespace Renvetec.Api.Common.Requests
{
    public class GetMarketItemsRequest : IRequest
    {
        #region IRequest Members

        public System.Guid ApiKey
        {
            get;
            set;
        }

        public System.Guid AuthKey
        {
            get;
            set;
        }
        #endregion

        public int Start { get; set; }

        public int End { get; set; }

        public int MarketItemType { get; set; }
    }
}
