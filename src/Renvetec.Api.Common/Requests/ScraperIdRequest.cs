/*
 * Gives an id value with its ScraperIdType, and names in ScraperIdTypeResult the type of id wanted
 * in return.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ScraperIdRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string ScraperIdValueRequest { get; set; }
        public ScraperIdType ScraperIdTypeRequest { get; set; }
        public ScraperIdType ScraperIdTypeResult { get; set; }
    }

}
