/*
 * Request carrying the ApiKey and AuthKey guids, a path and the Extentions string array.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class FilesRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Path { get; set; }
        public string[] Extentions { get; set; }
    }
}
