/*
 * Serves hash-to-identifier lookups and the recording of automatic or manual choices. Each call
 * goes straight to RenvetecClient with the same arguments, and the client's result comes back
 * unchanged.
 */
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.Api;
using System.Threading.Tasks;

namespace Renvetec.BusinessLayer.Scrap
{
    public class LocalVideoHashToScrapedIdRepository : IVideoHashToScrapedIdRepository
    {
        /// <summary>
        /// Each method builds its own RenvetecClient instance rather than sharing one held in a
        /// field. There is no caching or validation at this level.
        /// </summary>
        public async Task<ErrorCodeResult> ConsiderAutoChoice(string id, string hash, ItemType itemType)
        {
            var renvetecClient = new RenvetecClient();
            return await renvetecClient.ConsiderAutoChoice(id, hash, itemType);
        }
        
        public async Task<ErrorCodeResult> ConsiderManualChoice(string id, string hash, ItemType itemType)
        {
            var renvetecClient = new RenvetecClient();
            return await renvetecClient.ConsiderManualChoice(id, hash, itemType);
        }

        public async Task<string> GetTheBestIdFromHash(string hash, string language, ItemType itemType)
        {
            var renvetecClient = new RenvetecClient();
            return await renvetecClient.GetTheBestIdFromHash(hash, language, itemType);
        }
    }
}
