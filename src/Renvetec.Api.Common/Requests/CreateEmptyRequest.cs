/*
 * Describes one item to create in a collection: its hash, path, title, item type, technical info
 * and file size in bytes, plus the Guids of the menus active on the caller.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class CreateEmptyRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public string Hash { get; set; }
        public string Path { get; set; }
        public string Title { get; set; }
        public ItemType Type { get; set; }
        public TechnicalInfo TechnicalInformation { get; set; }
        public long FileSize { get; set; }
        public Guid[] CurrentActiveMenus { get; set; }
    }
}
