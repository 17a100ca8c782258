/*
 * Looks up an id from the media Title in the name repository, with the culture string and the
 * media's own ItemType. An empty title or a rescrap returns null.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;

namespace Renvetec.BusinessLayer.Scrap.ScrapHelpers
{
    class ScrapFromTitle : IScrap
    {
        public async Task<string> GetId(MediaToScrap mediaToScrap, IScas scas, ItemType itemType, bool isRescrap)
        {
            if (string.IsNullOrEmpty(mediaToScrap.Title) | isRescrap)
                return null;

            return await scas.MutualisationManager.NameRepository.GetTheBestIdFromName(mediaToScrap.Title, scas.Culture.ToString(), mediaToScrap.ItemType);
        }
    }
}
