/*
 * Data contract reply for editing a category; only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class EditCategoryResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
