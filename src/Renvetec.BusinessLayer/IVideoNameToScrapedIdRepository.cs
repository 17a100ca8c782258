/*
 * Async store linking a video name, language and item type to a scraped id through manual naming,
 * with a best-id lookup by name.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Renvetec.BusinessLayer
{
    public interface IVideoNameToScrapedIdRepository
    {
        Task<ErrorCodeResult> ConsiderManualName(string id, string name, string language, ItemType itemType);
        Task<string> GetTheBestIdFromName(string name, string language, ItemType itemType);
    }
}
