using System.Linq;
using System.Threading.Tasks;
using Renvetec.Common.Core;
using Renvetec.Common.Scrap;
using Renvetec.Common.Scrap.Scraper;

namespace Renvetec.BusinessLayer.Scrap
{
    /// <summary>
    /// Identifies the TV show of an episode file (its id known, given by the cloud or found by its title) and gets its details from the scraper
    /// </summary>
    class ActionScrapTVShow : ActionScrap<ITVShow, ITvShowScraper>
    {
        public ActionScrapTVShow(MediaScrappedHistory mediaScrappedHistory, ITvShowScraper scrapper, IScas scas)
            : base(mediaScrappedHistory, scrapper, scas)
        {
        }

        public async Task<ITVShow> Execute()
        {
            var id = await GetId(false);
            if (string.IsNullOrEmpty(id))
            {
                var found = (await GetEntitiesAsync(false, false))?.FirstOrDefault();
                id = found?.Id;
                MediaScrappedHistory?.AddLog(string.Format("Recherche par titre avec {0} id={1}", Scrapper?.Name, id));
            }

            if (string.IsNullOrEmpty(id))
                return null;

            return await Scrapper.GetTvShowDetailsAsync(id, Scas.Culture.Name);
        }

        /// <summary>
        /// The TV shows of the scraper that the media may belong to: by id when known, else by title and year
        /// </summary>
        public async Task<SearchResultEntity[]> GetEntitiesAsync(bool getPicture, bool isRescrap = false)
        {
            var mediaToScrap = MediaScrappedHistory?.MediaToScrap;
            if (mediaToScrap == null || Scrapper == null)
                return new SearchResultEntity[0];

            if (!string.IsNullOrEmpty(mediaToScrap.Id))
                return await Scrapper.SearchTvShowByIdAsync(mediaToScrap.Id, Scas.Culture.Name, getPicture) ?? new SearchResultEntity[0];

            if (string.IsNullOrWhiteSpace(mediaToScrap.Title))
                return new SearchResultEntity[0];

            var result = await Scrapper.SearchTvShowByTitleAsync(mediaToScrap.Title, mediaToScrap.Year, Scas.Culture.Name, getPicture);
            if ((result == null || result.Length == 0) && !string.IsNullOrEmpty(mediaToScrap.Year))
                result = await Scrapper.SearchTvShowByTitleAsync(mediaToScrap.Title, null, Scas.Culture.Name, getPicture);
            return result ?? new SearchResultEntity[0];
        }
    }
}
