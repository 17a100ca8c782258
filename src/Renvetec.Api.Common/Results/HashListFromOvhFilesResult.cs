/*
 * Reply with an ErrorCode and the HashsFromOvhFiles list of strings, which stays null unless set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class HashListFromOvhFilesResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public List<string> HashsFromOvhFiles { get; set; }

    }
}
