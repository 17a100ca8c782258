/*
 * Describes a device by id, version, type, family, OS version and IP address. Unlike
 * AuthLogRequest, it has no entry id and no application name.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ServerLogRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }

        public Guid DeviceId { get; set; }
        public string Version { get; set; }
        public string DeviceType { get; set; }
        public string DeviceFamily { get; set; }
        public string OSVersion { get; set; }
        public string IP { get; set; }
    }
}
