namespace Renvetec.ScraperIdsManagement
{
    /// <summary>
    /// The ids of one item in each scraper (the ZMediaDb id is the cloud's own id)
    /// </summary>
    public class IdsGenericItem
    {
        /// <summary>
        /// Null when unknown. The scraper ids are kept as text.
        /// </summary>
        public long? ZMediaDbId { get; set; }
        public string TmdbId { get; set; }
        public string ImdbId { get; set; }
        public string TheTvdbId { get; set; }
    }
}
