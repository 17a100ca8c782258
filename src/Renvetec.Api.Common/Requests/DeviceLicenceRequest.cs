/*
 * Holds three types. A static class keeps one exception email in a string array; a device licence
 * request carries a token, a device key and a product code; and a translation delete request is
 * keyed by alias and project.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public static class DeviceLicenceEmailExceptions
    {
        public static string[] Emails = new[] { "licence.exception@example.com" };
    }

    public class DeviceLicenceRequest : IRequest
    {
        public Guid AuthKey { get; set; }
        public Guid ApiKey { get; set; }
        public string Token { get; set; }
        public string DeviceKey { get; set; }
        public string ProductCode { get; set; }
    }

    public  class TraductionDeleteRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public string Alias { get; set; }
        public string Project { get; set; }
        public Guid AuthKey { get; set; }
    }
}
