/*
 * Request carrying the ApiKey and AuthKey guids, a hash, an Auto flag and one TechnicalInfo
 * object.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ConsiderAllTechnicalsInfoRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Hash { get; set; }
        public bool Auto { get; set; }
        public TechnicalInfo TechnicalInfo { get; set; }
    }
}
