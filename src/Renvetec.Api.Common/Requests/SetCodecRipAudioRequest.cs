/*
 * Sets the status of one codec, named by a string, to the boolean Status value.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SetCodecRipAudioRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public bool Status { get; set; }
        public string Codec { get; set; }
    }
}
