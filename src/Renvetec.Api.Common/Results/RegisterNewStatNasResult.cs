/*
 * Data contract reply for registering a new NAS stat; only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class  RegisterNewStatNasResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
