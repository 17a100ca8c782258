/*
 * Sends a list of codec names with both keys; the list stays null unless the sender sets it.
 */
using System;
using System.Collections.Generic;

namespace Renvetec.Api.Common.Requests
{
    public class CodecRipAudioRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public List<string> Codecs { get; set; }
    }
}
