/*
 * Async contract that submits technical info as one request and reads the best technical info
 * known for a video hash.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;

namespace Renvetec.BusinessLayer
{
    public interface IVideoHashToTechnicalInfoRepository
    {
        Task<ErrorCodeResult> ConsiderAllTechnicalsInfo(ConsiderAllTechnicalsInfoRequest request);
        Task<BestTechnicalInfoResult> GetTheBestTechnicalInfo(string hash);
    }
}
