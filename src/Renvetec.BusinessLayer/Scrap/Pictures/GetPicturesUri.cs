/*
 * Collects picture results for a Group from a picture scraper while keeping two calls from working
 * on the same item at once. Download registers the item id in a shared static list under a lock
 * and calls Scrap. It logs and swallows any exception, then removes the id so later calls can go
 * ahead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Common.Core;
using Renvetec.Common.Scrap.Scraper.Pictures;
using Renvetec.Models.Common;
using IPictureResult = Renvetec.Common.Core.IPictureResult;

namespace Renvetec.BusinessLayer.Scrap.Pictures
{
    static class GetPicturesUri
    {
        /// <summary>
        /// Holds the ids of the items being scraped right now; it is shared by all callers and only
        /// touched inside Lock.
        /// </summary>
        private static readonly List<Guid> List = new List<Guid>();
        private static readonly object Lock = new object();

        /// <summary>
        /// Download picture uris
        /// </summary>
        /// <param name="media"></param>
        /// <param name="scraper"></param>
        /// <param name="culture"></param>
        /// <returns>Collected picture uris, or null when the media is already being processed</returns>
        public static async Task<IGetPicturesUriResult> Download(Group media, IScraperPictures<Group> scraper, System.Globalization.CultureInfo culture)
        {
            // A second caller for an id already in the list gets null at once instead of waiting.
            lock (Lock)
            {
                if (List.Any(k => k == media.ItemId))
                    return null;

                List.Add(media.ItemId);
            }

            IGetPicturesUriResult result = null;
            try
            {
                result = await Scrap(media, scraper, culture);
            }
            catch (Exception e)
            {
                // Exceptions are not rethrown; the result stays null, just as for a busy item.
                ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>().Error(e.Message, e);
            }

            lock (Lock)
            {
                // This runs after success or a caught exception, so a finished id no longer blocks
                // later calls.
                List.Remove(media.ItemId);
            }

            return result;
        }

        private static async Task<IGetPicturesUriResult> Scrap(Group media, IScraperPictures<Group> scraper, System.Globalization.CultureInfo culture)
        {
            if (media == null)
                return null;

            // Null is returned for a missing scraper or for a media type the scraper does not list
            // as supported.
            if (scraper == null || !scraper.PicturesSupportedItems.Contains(media.Type))
                return null;

            // A null scraper result becomes an empty array, so UriCollected is never null, and
            // this path always sets IsQuotaOver to false.
            var result = new GetPicturesUriResult()
            {
                UriCollected = await scraper.GetImagesResults(media, culture) ?? new IPictureResult[0]
            };

            result.UriCollected = result.UriCollected.Where(k => k != null).ToArray(); // enlever toutes les valeurs qui sont null

            result.IsQuotaOver = false;

            return result;
        }

        public static string Vid { get { return "GetPicturesUri"; } }
    }

    #region Result
    public class GetPicturesUriResult : IGetPicturesUriResult
    {
        public IPictureResult[] UriCollected { get; set; }
        public bool IsQuotaOver { get; set; }
    }
    #endregion
}
