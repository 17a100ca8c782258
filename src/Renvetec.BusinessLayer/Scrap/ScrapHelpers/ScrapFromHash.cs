/*
 * Looks up an id from the media hash in the hash repository, using the culture string and the
 * itemType argument. An empty hash, or one of sixteen zeros, returns null without a lookup.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;

namespace Renvetec.BusinessLayer.Scrap.ScrapHelpers
{
    class ScrapFromHash : IScrap
    {
        public async Task<string> GetId(MediaToScrap mediaToScrap, IScas scas, ItemType itemType, bool isRescrap)
        {
            if (string.IsNullOrEmpty(mediaToScrap.Hash) || mediaToScrap.Hash == "0000000000000000")
                return null;

            return await scas.MutualisationManager.HashRepository.GetTheBestIdFromHash(mediaToScrap.Hash, scas.Culture.ToString(), itemType);
        }
    }
}
