/*
 * Data contract reply for resetting a category; only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class ResetCategoryResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
