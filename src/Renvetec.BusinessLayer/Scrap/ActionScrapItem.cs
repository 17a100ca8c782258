using System.Linq;
using System.Threading.Tasks;
using Renvetec.Common.Scrap;
using Renvetec.Common.Scrap.Scraper;

namespace Renvetec.BusinessLayer.Scrap
{
    /// <summary>
    /// Identifies the item of a media (its id known, given by the cloud or found by its title) and gets its details from the scraper
    /// </summary>
    abstract class ActionScrapItem<T, TScraper> : ActionScrap<T, TScraper> where TScraper : IScraper
    {
        protected ActionScrapItem(MediaScrappedHistory mediaScrappedHistory, TScraper scrapper, IScas scas)
            : base(mediaScrappedHistory, scrapper, scas)
        {
        }

        protected abstract Task<SearchResultEntity[]> SearchByIdAsync(string id, bool getPicture);

        protected abstract Task<SearchResultEntity[]> SearchByTitleAsync(string title, string year, bool getPicture);

        protected abstract Task<T> GetDetailsAsync(string id);

        /// <summary>
        /// Tries the known id first. Only when there is none does it fall back to the first title
        /// match and log which scraper found it.
        /// </summary>
        public async Task<T> Execute()
        {
            var id = await GetId(false);
            if (string.IsNullOrEmpty(id))
            {
                var found = (await SearchEntitiesAsync(false))?.FirstOrDefault();
                id = found?.Id;
                MediaScrappedHistory?.AddLog(string.Format("Recherche par titre avec {0} id={1}", Scrapper?.Name, id));
            }

            // No id from either path: returns default, which is null for the interface types used
            // here, and GetDetailsAsync is never called.
            if (string.IsNullOrEmpty(id))
                return default;

            return await GetDetailsAsync(id);
        }

        /// <summary>
        /// The items of the scraper that the media may be: by its id when known, else by its title and year
        /// </summary>
        protected async Task<SearchResultEntity[]> SearchEntitiesAsync(bool getPicture)
        {
            // Never returns null: a missing history, scraper or title gives an empty array.
            var mediaToScrap = MediaScrappedHistory?.MediaToScrap;
            if (mediaToScrap == null || Scrapper == null)
                return new SearchResultEntity[0];

            // A known id is searched only by id. An empty id result does not fall back to a title
            // search.
            if (!string.IsNullOrEmpty(mediaToScrap.Id))
                return await SearchByIdAsync(mediaToScrap.Id, getPicture) ?? new SearchResultEntity[0];

            if (string.IsNullOrWhiteSpace(mediaToScrap.Title))
                return new SearchResultEntity[0];

            var result = await SearchByTitleAsync(mediaToScrap.Title, mediaToScrap.Year, getPicture);
            // A title plus year with no hit is retried without the year. For example, "Alien" with
            // "1979" is retried as "Alien" with no year.
            if ((result == null || result.Length == 0) && !string.IsNullOrEmpty(mediaToScrap.Year))
                result = await SearchByTitleAsync(mediaToScrap.Title, null, getPicture);
            return result ?? new SearchResultEntity[0];
        }
    }
}
