/*
 * Looks up a scraper id for an .iso file from an info file stored beside the autorip data. It goes
 * on only when the filename ends in .iso (ignoring case), the NAS helper check passes and
 * AutoripData is set. It then parses the file as JSON, takes its Id and maps that through the
 * scraper id controller with the Tmdb scraper name, returning ZMediaDbId as a string. Every failed
 * check, missing value or caught exception gives null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using ServiceStack;
using Renvetec.Api.Common;
using Renvetec.Common.Autorip;
using Renvetec.ScraperIdsManagement;
using Renvetec.BusinessLayer.RenvetecNAS;

namespace Renvetec.BusinessLayer.Scrap.ScrapHelpers
{
    class ScrapFromAutorip : IScrap
    {
        public async Task<string> GetId(MediaToScrap mediaToScrap, IScas scas, ItemType itemType, bool isRescrap)
        {
            try
            {
                if (!mediaToScrap.Filename.EndsWithIgnoreCase(".iso"))
                    return null;

                if (!RenvetecNASHelper.IsRenvetecNAS())
                    return null;

                if (UserPaths.AutoripData == null)
                    return null;

                // For Film.iso, this reads Film.iso.info inside the AutoripData folder.
                var autorip = string.Format("{0}.info", Path.Combine(UserPaths.AutoripData, mediaToScrap.Filename));

                if (!File.Exists(autorip))
                    return null;

                var autoripInfo = File.ReadAllText(autorip).FromJson<AutoripInfo>();
                if (string.IsNullOrWhiteSpace(autoripInfo.Id))
                    return null;

                var scraperIds = ScraperIdsController.Instance.GetScraperIds(autoripInfo.Id, itemType, Renvetec.Models.Common.ScraperName.Tmdb);
                return scraperIds?.ZMediaDbId?.ToString();
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ServiceStack.Logging.ILog>().Error(e.Message, e);
            }

            return null;
        }
    }
}
