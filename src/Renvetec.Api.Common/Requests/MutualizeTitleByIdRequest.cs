/*
 * Sends a title and its culture name for one id and item type. The id is a string, not a Guid.
 */
using Newtonsoft.Json;
using System;

namespace Renvetec.Api.Common.Requests
{
    public class MutualizeTitleByIdRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Id { get; set; }
        public ItemType ItemType { get; set; }
        public string Title { get; set; }
        public string CultureName { get; set; }
    }
}
