using System;
using System.Linq;
using System.Threading.Tasks;
using Renvetec.Common.Core;
using Renvetec.Common.Scrap;
using Renvetec.Common.Scrap.Scraper;

namespace Renvetec.BusinessLayer.Scrap
{
    /// <summary>
    /// Identifies the movie of a media (its id known, given by the cloud or found by its title) and gets its details from the scraper
    /// </summary>
    class ActionScrapMovie : ActionScrap<IMovie, IMovieScraper>
    {
        public ActionScrapMovie(MediaScrappedHistory mediaScrappedHistory, IMovieScraper scrapper, IScas scas)
            : base(mediaScrappedHistory, scrapper, scas)
        {
        }

        public async Task<IMovie> Execute()
        {
            var id = await GetId(false);
            if (string.IsNullOrEmpty(id))
            {
                var found = (await GetEntitiesAsync(false))?.FirstOrDefault();
                id = found?.Id;
                MediaScrappedHistory?.AddLog(string.Format("Recherche par titre avec {0} id={1}", Scrapper?.Name, id));
            }

            if (string.IsNullOrEmpty(id))
                return null;

            return await Scrapper.GetMovieDetailsAsync(id, Scas.Culture.Name);
        }

        /// <summary>
        /// The movies of the scraper that the media may be: by its id when known, else by its title and year
        /// </summary>
        public async Task<SearchResultEntity[]> GetEntitiesAsync(bool isRescrap)
        {
            var mediaToScrap = MediaScrappedHistory?.MediaToScrap;
            if (mediaToScrap == null || Scrapper == null)
                return new SearchResultEntity[0];

            if (!string.IsNullOrEmpty(mediaToScrap.Id))
                return await Scrapper.SearchByIdAsync(mediaToScrap.Id, Scas.Culture.Name) ?? new SearchResultEntity[0];

            if (string.IsNullOrWhiteSpace(mediaToScrap.Title))
                return new SearchResultEntity[0];

            var result = await Scrapper.SearchMovieByTitleAsync(mediaToScrap.Title, mediaToScrap.Year, Scas.Culture.Name, Scas.IncludeAdult);
            if ((result == null || result.Length == 0) && !string.IsNullOrEmpty(mediaToScrap.Year))
                result = await Scrapper.SearchMovieByTitleAsync(mediaToScrap.Title, null, Scas.Culture.Name, Scas.IncludeAdult);
            return result ?? new SearchResultEntity[0];
        }
    }
}
