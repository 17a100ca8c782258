/*
 * Looks up an id by the media's FilenameForMutualisation in the name repository, passing the
 * culture string and the media's own ItemType rather than the itemType argument. A blank name or a
 * rescrap returns null.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;

namespace Renvetec.BusinessLayer.Scrap.ScrapHelpers
{
    class ScrapFromFilename : IScrap
    {
        public async Task<string> GetId(MediaToScrap mediaToScrap, IScas scas, ItemType itemType, bool isRescrap)
        {
            if (string.IsNullOrWhiteSpace(mediaToScrap.FilenameForMutualisation) | isRescrap)
                return null;

            return await scas.MutualisationManager.NameRepository.GetTheBestIdFromName(mediaToScrap.FilenameForMutualisation, scas.Culture.ToString(), mediaToScrap.ItemType);
        }
    }
}
