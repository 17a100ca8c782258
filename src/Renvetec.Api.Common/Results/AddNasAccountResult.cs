/*
 * Data contract reply for adding an account, holding only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class AddNasAccountResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
