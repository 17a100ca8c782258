/*
 * Identifies one item by Guid within a named collection, with the API and authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SagaNameRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Guid ItemId { get; set; }
    }
}
