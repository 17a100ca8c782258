/*
 * Asks for episodes by scraper id and language, both given as strings, with both keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{ public class TVShowEpisodesRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string ScrapperId { get; set; }
        public string Language { get; set; }
    }
}
