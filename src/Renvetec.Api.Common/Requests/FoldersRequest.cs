/*
 * Request carrying the ApiKey and AuthKey guids, a path, and the host, user and password that go
 * with it.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class FoldersRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Path { get; set; }
        public string Host { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }
}
