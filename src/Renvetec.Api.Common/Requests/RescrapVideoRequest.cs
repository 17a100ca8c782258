/*
 * Request carrying the ApiKey and AuthKey guids, a collection, a file path, a hash and a size held
 * as a long. It also carries an ItemType, a SearchEntity and the active menu guids.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class RescrapVideoRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public string Path { get; set; }
        public string Hash { get; set; }
        public ItemType Type { get; set; }
        public SearchEntity Item { get; set; }
        public long Size { get; set; }
        public Guid[] CurrentActiveMenus { get; set; }
    }
}
