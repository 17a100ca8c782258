/*
 * Tests a user name and password against one FolderInfo from the Results namespace, with the API
 * and authentication keys.
 */
using System;
using Renvetec.Api.Common.Results;

namespace Renvetec.Api.Common.Requests
{
    public class TestCredentialRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public FolderInfo FolderInfo { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

}
