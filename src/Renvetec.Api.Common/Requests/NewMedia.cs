/*
 * Describes one media file by path, hash, size, media type and technical info; unlike the request
 * types, it does not implement IRequest.
 */
using System;
using System.IO;

namespace Renvetec.Api.Common.Requests
{
    public class NewMedia
    {
        public string Path { get; set; }
        public string Hash { get; set; }
        public long Size { get; set; }
        public MediaType Type { get; set; }
        public TechnicalInfo TechnicalInfo { get; set; }
    }
}
