/*
 * Serialized reply to a market purchase that holds only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class BuyMarketItemResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
