/*
 * Request carrying the ApiKey and AuthKey guids and one folder string.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ShareFolderRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Folder { get; set; }
    }
}
