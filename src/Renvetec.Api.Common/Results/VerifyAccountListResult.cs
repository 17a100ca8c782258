/*
 * Reply with an ErrorCode and an account list as a string-to-string Dictionary; not declared as an
 * IResult.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class VerifyAccountListResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public Dictionary<string, string> AccountList { get; set; }
    }
}
