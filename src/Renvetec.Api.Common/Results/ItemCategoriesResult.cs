/*
 * Reply with an ErrorCode, an item Id and the Guids of its associated categories; Id is Guid.Empty
 * unless set.
 */
using System;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class ItemCategoriesResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public Guid[] AssociatedCategories { get; set; }

        [DataMember]
        public Guid Id { get; set; }
    }
}
