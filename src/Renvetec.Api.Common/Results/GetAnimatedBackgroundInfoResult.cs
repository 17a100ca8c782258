/*
 * Reply describing an animated background: an ErrorCode, its id string and the last modification
 * time as a 64-bit tick count.
 */
using System;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    [DataContract]
    public class GetAnimatedBackgroundInfoResult : IResult
    {
        [DataMember]
        public ErrorCode ErrorCode { get; set; }
        
        [DataMember]
        public string AnimatedBackgroundId { get; set; }

        [DataMember]
        public Int64 LastModificationTicks { get; set; }
    }
}
