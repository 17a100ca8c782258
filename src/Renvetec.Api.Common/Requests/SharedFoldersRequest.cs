/*
 * Gives a path, a user name, a password and a workgroup as plain strings, with the API and
 * authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SharedFoldersRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Path { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Workgroup { get;	 set; }
    }
}
