/*
 * Contract for soundtrack storage keyed by soundtrack id. Personal soundtracks are saved and found
 * per user and scraper id, and default ones are found by scraper id alone. Bytes can be read from
 * either kind, and deleting a personal soundtrack returns an ErrorCode.
 */
using Renvetec.Api.Common;
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.Soundtracks
{
    public interface ISoundtrackManager
    {
        bool ExistsPersonalSoundtrack(string soundtrackId);
        void Init(IUserPaths userpath);
        byte[] ReadAllBytes(string soundtrackId, bool isDefaultSoundtrack);
        void SaveSoundtrack(string userId, string scraperId, string soundtrackId, byte[] data, bool isChecked, string comment);
        void DeleteIfExists(string soundtrackId);
        string GetPersonnalSoundtrackId(string userId, string scraperId);
        string GetDefaultSoundtrackId(string scraperId);
        ErrorCode DeletePersonalSoundtrack(string soundtrackId);
    }
}
