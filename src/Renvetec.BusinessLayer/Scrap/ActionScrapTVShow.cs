using System.Threading.Tasks;
using Renvetec.Common.Core;
using Renvetec.Common.Scrap;
using Renvetec.Common.Scrap.Scraper;

namespace Renvetec.BusinessLayer.Scrap
{
    /// <summary>
    /// Identifies the TV show of an episode file and gets its details from the scraper
    /// </summary>
    class ActionScrapTVShow : ActionScrapItem<ITVShow, ITvShowScraper>
    {
        public ActionScrapTVShow(MediaScrappedHistory mediaScrappedHistory, ITvShowScraper scrapper, IScas scas)
            : base(mediaScrappedHistory, scrapper, scas)
        {
        }

        /// <summary>
        /// The TV shows of the scraper that the media may belong to: by id when known, else by title and year
        /// </summary>
        public Task<SearchResultEntity[]> GetEntitiesAsync(bool getPicture, bool isRescrap = false) => SearchEntitiesAsync(getPicture);

        protected override Task<SearchResultEntity[]> SearchByIdAsync(string id, bool getPicture) =>
            Scrapper.SearchTvShowByIdAsync(id, Scas.Culture.Name, getPicture);

        protected override Task<SearchResultEntity[]> SearchByTitleAsync(string title, string year, bool getPicture) =>
            Scrapper.SearchTvShowByTitleAsync(title, year, Scas.Culture.Name, getPicture);

        protected override Task<ITVShow> GetDetailsAsync(string id) => Scrapper.GetTvShowDetailsAsync(id, Scas.Culture.Name);
    }
}
