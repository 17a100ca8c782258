/*
 * Request carrying the ApiKey and AuthKey guids, a folder path and a CreateIfNotExist flag.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class FolderInfoRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Path { get; set; }
        public bool CreateIfNotExist { get; set; }
    }
}
