/*
 * Scraper identifier kinds: TMDB, IMDB, TheTVDB and ZMediaDb, valued 0 to 3.
 */
namespace Renvetec.Api.Common
{
    public enum ScraperIdType
    {
        TMDB,
        IMDB,
        TheTVDB,
        ZMediaDb
    }
}
