/*
 * Reply to a third-party check: the Guid key, a name, an IsAllowed flag and an ErrorCode, all
 * serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class CheckThirdPartyResult : IResult
    {
        [DataMember]
        public Guid ThirdPartyApiKey { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public bool IsAllowed { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
