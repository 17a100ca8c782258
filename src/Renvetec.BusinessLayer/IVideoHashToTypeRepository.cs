/*
 * Async store linking a video hash to a MediaType through automatic or manual choices, with a call
 * that reads the type back for a hash.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Renvetec.BusinessLayer
{
    public interface IVideoHashToTypeRepository
    {
        Task<ErrorCodeResult> ConsiderAutoChoice(string hash, MediaType videoType);
        Task<ErrorCodeResult> ConsiderManualChoice(string hash, MediaType videoType);
        Task<GetVideoTypeFromHashResult> GetVideoTypeFromHash(string hash);
    }
}
