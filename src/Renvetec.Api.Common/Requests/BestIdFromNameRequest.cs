/*
 * Request carrying the ApiKey and AuthKey guids, a name, a language and the ItemType it concerns.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class BestIdFromNameRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Name { get; set; }
        public string Language { get; set; }
        public ItemType ItemType { get; set; }
    }
}
