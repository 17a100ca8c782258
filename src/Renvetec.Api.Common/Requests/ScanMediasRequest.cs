/*
 * Request carrying the ApiKey and AuthKey guids, a collection, a PreviewTotalMedias count and the
 * array of scanned NewMedia.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ScanMediasRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public int PreviewTotalMedias { get; set; }
        public NewMedia[] ScannedMedias { get; set; }
    }
}
