/*
 * Data contract reply returning a licence string together with an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class DeviceLicenceResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }

        [DataMember]
        public string Licence { get; set; }
    }
}
