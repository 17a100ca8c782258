/*
 * Reply with an ErrorCode and an array of MarketItem entries; it is not declared as an IResult.
 */
using Renvetec.Api.Common.Containers;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetMarketItemsResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public MarketItem[] MarketItems { get; set; }
    }
}
