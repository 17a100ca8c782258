/*
 * Async store linking a video hash to a scraped id per item type. It records automatic and manual
 * choices separately and finds the best id by hash and language.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Renvetec.BusinessLayer
{
    public interface IVideoHashToScrapedIdRepository
    {
        Task<ErrorCodeResult> ConsiderAutoChoice(string id, string hash, ItemType itemType);
        Task<ErrorCodeResult> ConsiderManualChoice(string id, string hash, ItemType itemType);
        Task<string> GetTheBestIdFromHash(string hash, string language, ItemType itemType);
    }
}
