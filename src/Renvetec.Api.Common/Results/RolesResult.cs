/*
 * Reply with an ErrorCode and role names as an array of strings.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class RolesResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string[] Roles { get; set; }
    }
}
