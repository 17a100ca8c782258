/*
 * Internal contract that asynchronously finds a scraped id for a media item from the scraping
 * context, item type and rescrap flag.
 */
using System.Threading.Tasks;
using RenvetecApiCommon = Renvetec.Api.Common;

namespace Renvetec.BusinessLayer.Scrap.ScrapHelpers
{
    internal interface IScrap
    {
        Task<string> GetId(MediaToScrap mediaToScrap, IScas scas, RenvetecApiCommon.ItemType itemType, bool isRescrap);
    }
}
