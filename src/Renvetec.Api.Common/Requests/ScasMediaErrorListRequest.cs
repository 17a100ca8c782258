/*
 * Request carrying the ApiKey and AuthKey guids, a collection, and Take and Skip integers that
 * page the list.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ScasMediaErrorListRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public int Take { get; set; }
        public int Skip { get; set; }
    }
}
