/*
 * Builds the array of available scrapers (TMDB, IMDB and the Renvetec database), each got through
 * FabricScraperLoader.GetOne. Any selection made with FirstOrDefault follows this order.
 */
using Renvetec.Common.Scrap.Scraper;
using Renvetec.Plugin.IMDB;
using Renvetec.Plugin.TMDB;
using Renvetec.Plugin.RenvetecDb;

namespace Renvetec.BusinessLayer.Scrap
{
    public static class ScrapersLoader
    {
        public static IScraper[] LoadAll()
        {
            return new IScraper[]
                {
                    FabricScraperLoader.GetOne<TmdbScraper>(),
                    FabricScraperLoader.GetOne<ImdbScraper>(),
                    FabricScraperLoader.GetOne<RenvetecDbScraper>(),
                };
        }
    }
}
