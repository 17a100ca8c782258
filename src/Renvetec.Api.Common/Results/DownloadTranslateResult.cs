/*
 * Reply with an ErrorCode and XmlLanguage, a field that DataMember serializes like a property.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class DownloadTranslateResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string XmlLanguage;
    }
}
