/*
 * Reports the state of a rip as a volume name, a token and an error text, with both keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class LogRipStateRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string VolumeName { get; set; }
        public string Token { get; set; }
        public string RipError { get; set; }
    }

}
