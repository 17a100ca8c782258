/*
 * Reply to category creation: an ErrorCode and the category Guid, which stays Guid.Empty unless
 * set.
 */
using System;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class CreateCategoryResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public Guid CategoryId { get; set; }
    }
}
