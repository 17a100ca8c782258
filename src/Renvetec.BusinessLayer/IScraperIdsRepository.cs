/*
 * Async lookup that turns a scraper id value of one ScraperIdType into the matching id of another
 * type.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Renvetec.BusinessLayer
{
    public interface IScraperIdsRepository
    {
        Task<ScraperIdResult> GetScraperId(string scraperIdValueRequest, ScraperIdType scraperIdTypeRequest, ScraperIdType scraperIdTypeResult);
    }
}
