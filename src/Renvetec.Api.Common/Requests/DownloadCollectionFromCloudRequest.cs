/*
 * Names one collection to download, together with the authentication and API keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class DownloadCollectionFromCloudRequest : IRequest
    {
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Guid ApiKey { get; set; }
    }
}
