/*
 * Request carrying the ApiKey and AuthKey guids, a collection, a guid Id and a ButtonType.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class PathMediaRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Guid Id { get; set; }
        public ButtonType ButtonType { get; set; }
    }
}
