/*
 * Records manually chosen names and looks up the best identifier for a name, language and item
 * type. Each call creates a new RenvetecClient and returns the result of the client method with
 * the same name.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.Api;

namespace Renvetec.BusinessLayer.Scrap
{
    public class LocalVideoNameToScrapedIdRepository : IVideoNameToScrapedIdRepository
    {
        public async Task<ErrorCodeResult> ConsiderManualName(string id, string name, string language, ItemType itemType)
        {
            var renvetecClient = new RenvetecClient();
            return await renvetecClient.ConsiderManualName(id, name, language, itemType);
        }

        public async Task<string> GetTheBestIdFromName(string name, string language, ItemType itemType)
        {
            var renvetecClient = new RenvetecClient();
            return await renvetecClient.GetTheBestIdFromName(name, language, itemType);
        }
    }
}
