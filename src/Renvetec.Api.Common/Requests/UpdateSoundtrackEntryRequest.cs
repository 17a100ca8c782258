/*
 * Sends the full state of one soundtrack entry: the user, scraper and soundtrack ids, a comment,
 * the original title and a modification time stored as a long. It also sends the checked, deleted,
 * default and corrupted flags.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class UpdateSoundtrackEntryRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string UserId { get; set; }
        public string ScrapperId { get; set; }
        public string SoundtrackId { get; set; }
        public bool IsChecked { get; set; }
        public string Comment { get; set; }
        public long LastModification { get; set; }
        public string OriginalTitle { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsDefault{ get; set; }
        public bool IsCorrupted { get; set; }

    }
}
