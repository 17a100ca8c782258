/*
 * Asks for the translations of one project, filtered by a TraductionType value, with both keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetTraductionAdminRequest : IRequest
    {
        public Guid AuthKey { get; set; }
        public Guid ApiKey { get; set; }
        public string Project { get; set; }
        public TraductionType Type { get; set; }
    }
}
