/*
 * Request carrying the ApiKey and AuthKey guids, a hash, a language and the ItemType it concerns.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class BestIdFromHashRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Hash { get; set; }
        public string Language { get; set; }
        public ItemType ItemType { get; set; }
    }
}
