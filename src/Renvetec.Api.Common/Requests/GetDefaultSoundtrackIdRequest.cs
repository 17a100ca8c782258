/*
 * Looks up a default soundtrack by a scraper id string, with the API and authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetDefaultSoundtrackIdRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string ScraperId { get; set; }
    }
}
