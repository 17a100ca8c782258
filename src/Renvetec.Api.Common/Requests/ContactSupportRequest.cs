/*
 * Sends the application name, application version and OS version as text, with the API and
 * authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{ public class ContactSupportRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
        public string OSVersion { get; set; }
    }
}
