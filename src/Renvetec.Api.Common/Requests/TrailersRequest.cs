/*
 * Request carrying the ApiKey and AuthKey guids, a collection, a media guid and a MediaType of
 * type ButtonType.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class TrailersRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Guid MediaId { get; set; }
        public ButtonType MediaType { get; set; }
    }
}
