/*
 * Request carrying the ApiKey and AuthKey guids, a collection, an item guid, a DeleteType and the
 * active menu guids.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class DeleteItemRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Guid Id { get; set; }
        public DeleteType Type { get; set; }
        public Guid[] CurrentActiveMenus { get; set; }
    }
}
