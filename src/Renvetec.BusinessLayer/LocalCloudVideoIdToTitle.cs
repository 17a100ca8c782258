/*
 * Both methods create a new RenvetecClient for each call and await its matching request. Get turns
 * a null response, or one whose ErrorCode is not Success, into a null title, so callers only test
 * for null.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Api;

namespace Renvetec.BusinessLayer
{
    /// <summary>
    /// Titles of the scraped items in each language, shared through the cloud
    /// </summary>
    public class LocalCloudVideoIdToTitle : ICloudVideoIdToTitle
    {
        public async Task<bool> MutualizeTitleById(string id, ItemType itemType, string cultureName, string title)
        {
            var renvetecClient = new RenvetecClient();
            return await renvetecClient.MutualizeTitleById(id, itemType, title, cultureName);
        }

        public async Task<string> Get(string id, ItemType itemType, string cultureName)
        {
            var renvetecClient = new RenvetecClient();
            var result = await renvetecClient.GetTitleByIdRequest(id, itemType, cultureName);
            // Example: a result carrying a Title but an ErrorCode other than Success still yields
            // null.
            return result != null && result.ErrorCode == ErrorCode.Success ? result.Title : null;
        }
    }
}
