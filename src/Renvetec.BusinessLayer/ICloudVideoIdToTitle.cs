/*
 * Async contract that stores and fetches a title for an id, item type and culture name.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;

namespace Renvetec.BusinessLayer
{
    public interface ICloudVideoIdToTitle
    {
        Task<bool> MutualizeTitleById(string id, ItemType itemType, string cultureName, string title);
        Task<string> Get(string id, ItemType itemType, string cultureName);
    }
}
