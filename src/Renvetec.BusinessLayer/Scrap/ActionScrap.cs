/*
 * Finds an identifier for a media item by trying a fixed chain of lookup strategies and returning
 * the first non-empty result. A derived class passes in the history record, scraper and IScas
 * service through the constructor. GetId reads the media from that history and adds one log entry
 * per strategy tried, plus a final entry when none matched.
 */
using System;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Scrap.ScrapHelpers;
using Renvetec.Common.Scrap.Scraper;

namespace Renvetec.BusinessLayer.Scrap
{
    abstract class ActionScrap<T, TScraper> where TScraper : IScraper
    {
        protected readonly MediaScrappedHistory MediaScrappedHistory;
        protected readonly TScraper Scrapper;
        protected readonly IScas Scas;
        
        protected ActionScrap(MediaScrappedHistory mediaScrappedHistory, TScraper scrapper, IScas scas)
        {
            MediaScrappedHistory = mediaScrappedHistory;
            Scrapper = scrapper;
            Scas = scas;
        }

        protected async Task<string> GetId(bool isRescrap)
        {
            // Returns null without writing any log entry when the history, its media or the
            // scraper is missing.
            if (MediaScrappedHistory == null || MediaScrappedHistory.MediaToScrap == null)
                return null;

            if (Scrapper == null)
                return null;

            // Order decides priority: an earlier strategy that yields a key stops the loop, so the
            // later title-based guesses run only after the earlier lookups fail.
            var scrappers = new IScrap[] {new ScrapFromMediasToScrap(), new ScrapFromHash(), new ScrapFromAutorip(),new ScrapFromTitleForMutualisation(), new ScrapFromFilename(), new ScrapFromTitle()};

            foreach (var scrap in scrappers)
            {
                var key = await scrap.GetId(MediaScrappedHistory.MediaToScrap, Scas, MediaScrappedHistory.MediaToScrap.ItemType, isRescrap);
                MediaScrappedHistory.AddLog(String.Format("Scrap avec {0} id={1}",scrap.GetType().Name,key));
                if (!String.IsNullOrEmpty(key))
                    return key;
            }

            MediaScrappedHistory.AddLog("Pas de correspondance trouvé avec les scrappers");
            return null;
        }
    }
}
