/*
 * Reply with an ErrorCode and a default value as a plain string.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class DefaultExcludeArticleResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string DefaultValue { get; set; }
    }
}
