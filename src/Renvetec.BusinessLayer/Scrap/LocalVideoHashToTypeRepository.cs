/*
 * Records media-type choices for a video hash through the Renvetec client and fetches the type
 * stored for a hash. Each method builds a fresh client per call. Both choice methods share one
 * client call and differ only in its boolean flag.
 */
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using System.Threading.Tasks;
using Renvetec.BusinessLayer.Api;

namespace Renvetec.BusinessLayer.Scrap
{
    public class LocalVideoHashToTypeRepository : IVideoHashToTypeRepository
    {
        public async Task<ErrorCodeResult> ConsiderAutoChoice(string hash, MediaType videoType)
        {
            RenvetecClient renvetecClient = new RenvetecClient();
            // Passing true marks the choice as automatic; the manual variant passes false.
            return await renvetecClient.ConsiderHashForType(hash, true, videoType);
        }

        public async Task<ErrorCodeResult> ConsiderManualChoice(string hash, MediaType videoType)
        {
            RenvetecClient renvetecClient = new RenvetecClient();
            return await renvetecClient.ConsiderHashForType(hash, false, videoType);
        }

        public async Task<GetVideoTypeFromHashResult> GetVideoTypeFromHash(string hash)
        {
            RenvetecClient renvetecClient = new RenvetecClient();
            return await renvetecClient.GetVideoTypeFromHash(hash);
        }
    }
}
