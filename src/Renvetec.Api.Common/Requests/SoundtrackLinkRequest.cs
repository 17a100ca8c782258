/*
 * Names one soundtrack within a collection; IsDefaultSoundtrack marks whether that id refers to a
 * default soundtrack, as in GetSoundtrackRequest.
 */
using System;

namespace Renvetec.Api.Common.Requests {
    public class SoundtrackLinkRequest : IRequest {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public string SoundtrackId { get; set; }
        public bool IsDefaultSoundtrack { get; set; }
    }
}
