/*
 * Data contract reply for uploading a default soundtrack; only an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class UploadDefaultSoundtrackResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
