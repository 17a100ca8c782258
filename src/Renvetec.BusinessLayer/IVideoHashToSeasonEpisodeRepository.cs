/*
 * Async store linking a video hash to an episode list string, recorded as an automatic or a manual
 * choice and read back by hash.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common.Results;

namespace Renvetec.BusinessLayer
{
    public interface IVideoHashToSeasonEpisodeRepository
    {
        Task<ErrorCodeResult> ConsiderAutoChoice(string hash, string listEpisode);
        Task<ErrorCodeResult> ConsiderManualChoice(string hash, string listEpisode);
        Task<ListEpisodeFromHashResult> GetListEpisodeFromHash(string hash);
    }
}
