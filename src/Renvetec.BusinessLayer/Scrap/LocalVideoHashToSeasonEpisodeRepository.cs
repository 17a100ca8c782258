/*
 * Records episode-list choices for a video hash through the Renvetec client and reads back the
 * episode list stored for a hash. Each method builds a fresh client per call. Auto and manual
 * choices share one client call and differ only in its boolean flag.
 */
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using System.Threading.Tasks;
using Renvetec.BusinessLayer.Api;

namespace Renvetec.BusinessLayer.Scrap
{
    public class LocalVideoHashToSeasonEpisodeRepository : IVideoHashToSeasonEpisodeRepository
    {
        public async Task<ErrorCodeResult> ConsiderAutoChoice(string hash, string listEpisode)
        {
            RenvetecClient renvetecClient = new RenvetecClient();
            // Passing true marks the choice as automatic; ConsiderManualChoice sends false.
            return await renvetecClient.ConsiderHashForSeasonEpisode(hash, true, listEpisode);
        }

        public async Task<ErrorCodeResult> ConsiderManualChoice(string hash, string listEpisode)
        {
            RenvetecClient renvetecClient = new RenvetecClient();
            return await renvetecClient.ConsiderHashForSeasonEpisode(hash, false, listEpisode);
        }

        public async Task<ListEpisodeFromHashResult> GetListEpisodeFromHash(string hash)
        {
            RenvetecClient renvetecClient = new RenvetecClient();
            return await renvetecClient.GetListEpisodeFromHash(hash);
        }
    }
}
