/*
 * Scraper names; Unknown is 0, which is the default value of an unset field.
 */
namespace Renvetec.Api.Common
{
    public enum ScraperName
    {
        Unknown,
        Tmdb,
        Imdb,
        TheTvdb,
        ZMediaDb,
        ZPictureDb,
        Renvetec
    }
}
