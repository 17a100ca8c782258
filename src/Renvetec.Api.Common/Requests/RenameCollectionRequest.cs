/*
 * Request carrying the ApiKey and AuthKey guids, a collection name and the NewAlias to give it.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class RenameCollectionRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public string NewAlias { get; set; }
    }
}
