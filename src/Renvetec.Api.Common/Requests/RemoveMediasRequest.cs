/*
 * Request carrying the ApiKey and AuthKey guids, a collection name and an array of paths.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class RemoveMediasRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public string[] PathArray { get; set; }
    }
}
