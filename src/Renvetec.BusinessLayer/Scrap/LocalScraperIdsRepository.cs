using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.Api;

namespace Renvetec.BusinessLayer.Scrap
{
    /// <summary>
    /// The id of an item in one scraper from its id in another, shared through the cloud
    /// </summary>
    public class LocalScraperIdsRepository : IScraperIdsRepository
    {
        /// <summary>
        /// A new RenvetecClient is created on each call. The result is whatever the cloud returns,
        /// with no local cache.
        /// </summary>
        public async Task<ScraperIdResult> GetScraperId(string scraperIdValueRequest, ScraperIdType scraperIdTypeRequest, ScraperIdType scraperIdTypeResult)
        {
            var renvetecClient = new RenvetecClient();
            return await renvetecClient.GetScraperId(scraperIdValueRequest, scraperIdTypeRequest, scraperIdTypeResult);
        }
    }
}
