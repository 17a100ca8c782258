/*
 * Serialized reply to a drive eject request; only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class EjectDriveResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
