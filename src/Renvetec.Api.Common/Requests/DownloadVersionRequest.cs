/*
 * Selects the release channel for a version download, with the API and authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class DownloadVersionRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public VersionChannel Channel { get; set; }
    }
}
