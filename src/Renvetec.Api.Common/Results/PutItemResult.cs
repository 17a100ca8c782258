/*
 * Reply with an ErrorCode and the Guids of newly created items, as an array.
 */
using System;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class PutItemResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public Guid[] NewItemsId { get; set; }
    }
}
