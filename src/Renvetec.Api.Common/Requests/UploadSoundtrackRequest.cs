/*
 * Uploads a soundtrack reference by scraper id, giving both the new and the last soundtrack ids, a
 * checked flag and a comment.
 */
using System;

namespace Renvetec.Api.Common.Requests {
    public class UploadSoundtrackRequest : IRequest {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string ScraperId { get; set; }
        public string SoundtrackId { get; set; }
        public string LastSoundtrackId { get; set; }
        public bool IsChecked { get; set; }
        public string Comment { get; set; }
    }
}
