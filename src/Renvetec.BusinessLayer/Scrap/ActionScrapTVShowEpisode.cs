using System.Threading.Tasks;
using Renvetec.Common;
using Renvetec.Common.Core;
using Renvetec.Common.Scrap.Scraper;

namespace Renvetec.BusinessLayer.Scrap
{
    /// <summary>
    /// The details of the episodes of an episode file, from the TV show it belongs to (its id in the media to scrap)
    /// </summary>
    class ActionScrapTVShowEpisode : ActionScrap<ITvEpisode[], ITvShowScraper>
    {
        public ActionScrapTVShowEpisode(MediaScrappedHistory mediaScrappedHistory, ITvShowScraper scrapper, IScas scas)
            : base(mediaScrappedHistory, scrapper, scas)
        {
        }

        /// <summary>
        /// Returns null, not an empty array, when there is no TV show id, no scraper, or no
        /// season/episode number. Callers must check for null.
        /// </summary>
        public async Task<ITvEpisode[]> Execute(SeasonEpisodeNumber[] seasonEpisodeNumbers)
        {
            // The media's Id is taken as the TV show id here, not as an episode id.
            var tvShowId = MediaScrappedHistory?.MediaToScrap?.Id;
            if (string.IsNullOrEmpty(tvShowId) || Scrapper == null || seasonEpisodeNumbers == null || seasonEpisodeNumbers.Length == 0)
                return null;

            return await Scrapper.GetTVShowEpisodeDetailsIn(tvShowId, Scas.Culture.Name, seasonEpisodeNumbers);
        }
    }
}
