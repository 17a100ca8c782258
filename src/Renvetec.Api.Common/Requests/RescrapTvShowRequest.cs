/*
 * Request carrying the ApiKey and AuthKey guids, a collection, a TV show guid, a string Id, a
 * title and a year as strings, and the active menu guids.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class RescrapTvShowRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Guid TvShowId { get; set; }
        public string Id { get; set; }
        public string Title { get; set; }
        public string Year { get; set; }
        public Guid[] CurrentActiveMenus { get; set; }
    }
}
