/*
 * Sets the release channel for one application named by a string, with the API and authentication
 * keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SetVersionChannelRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Application { get; set; }
        public VersionChannel Channel { get; set; }
    }
}
