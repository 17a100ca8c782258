/*
 * Request carrying the ApiKey and AuthKey guids, a collection, a media guid, audio and subtitle
 * strings, and an integer Position.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SetPlaybackPositionRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Guid MediaId { get; set; }
        public string Audio { get; set; }
        public string Subtitles { get; set; }
        public int Position { get; set; }
    }
}
