/*
 * Data contract reply for beta feedback, holding only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class BetaFeedbackResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
