/*
 * Reply with an array of ModuleButton entries and an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class ModulesResult : IResult
    {
        [DataMember]
        public ModuleButton[] Modules { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
