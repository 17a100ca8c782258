namespace Renvetec.Common.Scrap.Scraper
{
    /// <summary>
    /// Names of the scrapers as the settings of the collections store them
    /// </summary>
    public enum LegacyScraperName
    {
        /// <summary>
        /// Members must keep matching the names the stored settings use.
        /// </summary>
        TMDB,
        TheTvDb,
        IMDB
    }
}
