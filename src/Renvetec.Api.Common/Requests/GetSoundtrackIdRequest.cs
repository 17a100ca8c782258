/*
 * Identifies the lookup by a scraper id string, with the API and authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetSoundtrackIdRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string ScraperId { get; set; }
    }
}
