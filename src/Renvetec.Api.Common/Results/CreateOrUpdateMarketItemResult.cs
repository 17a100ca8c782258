/*
 * Reply to a market item create or update: an ErrorCode and the product Guid, Guid.Empty if unset.
 */
using System;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class CreateOrUpdateMarketItemResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
        
        [DataMember]
        public Guid ProductId { get; set; }
    }
}
