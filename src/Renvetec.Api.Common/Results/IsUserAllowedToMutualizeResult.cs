/*
 * Reply with an ErrorCode and a boolean telling whether the user may mutualize.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class IsUserAllowedToMutualizeResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public bool UserAllowedToMutualize { get; set; }
    }
}
