/*
 * Looks up an id from TitleForMutualisation in the name repository, passing the itemType argument
 * rather than the media's ItemType. An empty title or a rescrap returns null without a lookup.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;

namespace Renvetec.BusinessLayer.Scrap.ScrapHelpers
{
    class ScrapFromTitleForMutualisation : IScrap
    {
        public async Task<string> GetId(MediaToScrap mediaToScrap, IScas scas, ItemType itemType, bool isRescrap)
        {
            if (string.IsNullOrEmpty(mediaToScrap.TitleForMutualisation) | isRescrap)
                return null;

            return await scas.MutualisationManager.NameRepository.GetTheBestIdFromName(mediaToScrap.TitleForMutualisation, scas.Culture.ToString(), itemType);
        }
    }
}
