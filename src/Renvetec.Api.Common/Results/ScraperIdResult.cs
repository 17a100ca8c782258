/*
 * Reply with a scraper id as ScraperIdValueResult and an ErrorCode.
 */
using System.Runtime.Serialization;

namespace Renvetec.Api.Common.Results
{
    public class ScraperIdResult : IResult
    {
        [DataMember]
        public string ScraperIdValueResult { get; set; }

        [DataMember]
        public ErrorCode ErrorCode { get; set; }
    }
}
