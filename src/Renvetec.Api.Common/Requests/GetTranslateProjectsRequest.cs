/*
 * Carries only the API and authentication keys, with no other parameters.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public  class GetTranslateProjectsRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
    }
}
