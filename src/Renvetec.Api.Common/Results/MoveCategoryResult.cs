/*
 * Data contract reply for moving a category; only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class MoveCategoryResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
