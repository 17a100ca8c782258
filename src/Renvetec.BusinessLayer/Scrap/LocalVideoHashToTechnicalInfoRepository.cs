/*
 * Records and looks up technical information keyed by a video hash. Each call creates a new
 * RenvetecClient and returns whatever that client's matching method returns, with no extra logic.
 */
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.Api;
using System.Threading.Tasks;

namespace Renvetec.BusinessLayer.Scrap
{
    public class LocalVideoHashToTechnicalInfoRepository : IVideoHashToTechnicalInfoRepository
    {
        public async Task<ErrorCodeResult> ConsiderAllTechnicalsInfo(ConsiderAllTechnicalsInfoRequest request)
        {
            var renvetecClient = new RenvetecClient();
            return await renvetecClient.ConsiderAllTechnicalsInfo(request);
        }

        public async Task<BestTechnicalInfoResult> GetTheBestTechnicalInfo(string hash)
        {
            var renvetecClient = new RenvetecClient();
            return await renvetecClient.GetTheBestTechnicalInfo(hash);
        }
    }
}
