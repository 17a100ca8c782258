/*
 * Returns the id already set on the media to scrap and ignores every other argument, including the
 * rescrap flag.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;

namespace Renvetec.BusinessLayer.Scrap.ScrapHelpers
{
    class ScrapFromMediasToScrap : IScrap
    {
        public async Task<string> GetId(MediaToScrap mediaToScrap, IScas scas, ItemType itemType, bool isRescrap)
        {
            return mediaToScrap.Id;
        }
    }
}
