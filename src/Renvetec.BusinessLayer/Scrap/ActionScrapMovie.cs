using System.Threading.Tasks;
using Renvetec.Common.Core;
using Renvetec.Common.Scrap;
using Renvetec.Common.Scrap.Scraper;

namespace Renvetec.BusinessLayer.Scrap
{
    /// <summary>
    /// Identifies the movie of a media and gets its details from the scraper
    /// </summary>
    class ActionScrapMovie : ActionScrapItem<IMovie, IMovieScraper>
    {
        public ActionScrapMovie(MediaScrappedHistory mediaScrappedHistory, IMovieScraper scrapper, IScas scas)
            : base(mediaScrappedHistory, scrapper, scas)
        {
        }

        /// <summary>
        /// The movies of the scraper that the media may be: by its id when known, else by its title and year
        /// </summary>
        public Task<SearchResultEntity[]> GetEntitiesAsync(bool isRescrap) => SearchEntitiesAsync(false);

        /// <summary>
        /// Searches use the name of Scas.Culture, for example "fr-FR", as the scraper language.
        /// </summary>
        protected override Task<SearchResultEntity[]> SearchByIdAsync(string id, bool getPicture) =>
            Scrapper.SearchByIdAsync(id, Scas.Culture.Name);

        /// <summary>
        /// Scas.IncludeAdult is passed only to the title search, not to the id search.
        /// </summary>
        protected override Task<SearchResultEntity[]> SearchByTitleAsync(string title, string year, bool getPicture) =>
            Scrapper.SearchMovieByTitleAsync(title, year, Scas.Culture.Name, Scas.IncludeAdult);

        protected override Task<IMovie> GetDetailsAsync(string id) => Scrapper.GetMovieDetailsAsync(id, Scas.Culture.Name);
    }
}
