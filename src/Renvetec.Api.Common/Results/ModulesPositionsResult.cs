/*
 * Data contract reply for module positions; only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class ModulesPositionsResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
