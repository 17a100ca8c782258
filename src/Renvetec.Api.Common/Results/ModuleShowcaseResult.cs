/*
 * Reply with one ModuleButton as the showcase, plus an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class ModuleShowcaseResult : IResult
    {
        [DataMember]
        public ModuleButton ModuleShowcase { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
