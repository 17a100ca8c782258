/*
 * Plain class outside IRequest carrying ApiKey, AuthKey and a Token string.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetTokenDetailsMonitoringRequest
    {
        public Guid ApiKey
        {
            get;
            set;
        }

        public Guid AuthKey
        {
            get;
            set;
        }

        public string Token { get; set; }
    }
}
