/*
 * Reply with an ErrorCode and the TechnicalInfo produced when technical information is forced for
 * a media, both sent as data members.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class ForceTechnicalInfoResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        /// <summary>
        /// Informations techniques associées au média
        /// </summary>
        [DataMember]
        public TechnicalInfo TechnicalInfo { get; set; }
    }
}
