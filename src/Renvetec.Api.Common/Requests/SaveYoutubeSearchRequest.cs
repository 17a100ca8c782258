/*
 * Saves the Status array for one item, identified by Guid within a named collection, with both
 * keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SaveYoutubeSearchRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public YoutubeVideoStatus[] Status { get; set; }
        public Guid ItemId { get; set; }
        public string Collection { get; set; }
    }
}
