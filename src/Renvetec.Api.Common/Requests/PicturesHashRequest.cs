/*
 * Request carrying the ApiKey and AuthKey guids, a collection and a RecentDate held as a long.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class PicturesHashRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public long RecentDate { get; set; }
    }
}
