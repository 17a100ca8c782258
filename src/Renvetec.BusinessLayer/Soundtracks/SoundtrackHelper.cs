/*
 * Handles the soundtrack requests that reach the business layer: attaching a soundtrack to an
 * item, serving soundtrack bytes, refreshing an item's default soundtrack, deleting a personal one
 * and matching scanned entries to local items. Each public entry builds its own Repository or
 * ISoundtrackManager from the request's AuthKey and Collection, so no state is kept between calls.
 * Id lookups try the composed scraper id first and fall back to the older composed form when the
 * first yields nothing. Operations that change items return the buttons the client must refresh
 * for its active menus.
 */
using System;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.Api.Common.UdpMessage;
using Renvetec.BusinessLayer.Api;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using Renvetec.Models.Common;
using ScraperName = Renvetec.Models.Common.ScraperName;
using Renvetec.Framework;
using Renvetec.ScraperIdsManagement;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.BusinessLayer.Tasks;
using ItemType = Renvetec.Api.Common.ItemType;

namespace Renvetec.BusinessLayer.Soundtracks
{
    public static class SoundtrackHelper
    {
        /// <summary>
        /// Fills and returns the caller's result object. ErrorCode becomes Success only after the
        /// add and the mutualisation finish, because exceptions from either escape the method.
        /// </summary>
        public static async Task<AddSoundtrackToItemResult> AddSoundtrackToItem(AddSoundtrackToItemRequest addSoundtrackToItemRequest, AddSoundtrackToItemResult result)
        {
            UserPaths userPaths = new UserPaths(addSoundtrackToItemRequest.AuthKey, addSoundtrackToItemRequest.Collection);

            using (Repository repository = new Repository(userPaths))
            {
                result.SoundtrackId = await AddSoundtrackToItemTask.AddSoundtrackToItemAndMutualise(addSoundtrackToItemRequest, repository);
                // Refresh actions are computed inside the using block, while the repository is
                // still open.
                result.ButtonsToRefresh = RefreshHelper.GetButtonRefreshActionsForMenus(repository, new Guid[] { addSoundtrackToItemRequest.ButtonGuid }, addSoundtrackToItemRequest.CurrentActiveMenus);
            }
            result.ErrorCode = ErrorCode.Success;
            return result;
        }

        /// <summary>
        /// Reads the local copy first and falls back to a cloud download. The result stays Error
        /// when neither source yields bytes.
        /// </summary>
        public static GetSoundtrackResult GetSoundtrackFromServerOrCloud( GetSoundtrackRequest getSoundtrackRequest)
        {
            GetSoundtrackResult result = new GetSoundtrackResult();
            result.ErrorCode = ErrorCode.Error;

            ISoundtrackManager soundtrackManager = SoundtrackManagerFactory.Create(getSoundtrackRequest.AuthKey, getSoundtrackRequest.Collection);

            byte[] soundtrackBytes = soundtrackManager.ReadAllBytes(getSoundtrackRequest.SoundtrackId, getSoundtrackRequest.IsDefaultSoundtrack);
            if (soundtrackBytes != null)
            {
                result.BytesInBase64 = Convert.ToBase64String(soundtrackBytes);
                result.ErrorCode = ErrorCode.Success;
                return result;
            }

            // The cloud fallback runs only when the server runtime is not MicrosoftWindows. On
            // that runtime, a missing local file returns Error.
            if (RenvetecController.ServerRuntimeType != ServerRuntimeType.MicrosoftWindows)
            {
                result = DownloadSoundtrackFromCloud(getSoundtrackRequest, soundtrackManager);
            }
            return result;
        }

        /// <summary>
        /// Returns the downloaded bytes at once while the local save runs on a separate task. The
        /// response does not wait for the disk write, and later reads find the local copy once the
        /// write completes.
        /// </summary>
        static private GetSoundtrackResult DownloadSoundtrackFromCloud(GetSoundtrackRequest getSoundtrackRequest, ISoundtrackManager soundtrackManager)
        {
            GetSoundtrackResult result = new GetSoundtrackResult() { ErrorCode = ErrorCode.Error };

            RenvetecClient renvetecClient = new RenvetecClient();
            DownloadSoundtrackResult downloadResult = renvetecClient.DownloadSoundtrack(getSoundtrackRequest.SoundtrackId, getSoundtrackRequest.IsDefaultSoundtrack);
            // An error code and an empty payload both return Error, and nothing is saved.
            if (downloadResult.ErrorCode != ErrorCode.Success || string.IsNullOrEmpty(downloadResult.BytesInBase64))
            {
                return result;
            }

            //Save soundtrack bytes in the box.
            Task task = new Task(() =>
            {
                // Null user, imdb id and comment are passed, since LocalSoundtrackManager stores
                // the file by soundtrack id alone. A write failure surfaces only inside the task,
                // not in this response.
                soundtrackManager.SaveSoundtrack(null, null, getSoundtrackRequest.SoundtrackId, Convert.FromBase64String(downloadResult.BytesInBase64), false, null);
            });
            task.Start();

            result.BytesInBase64 = downloadResult.BytesInBase64;
            result.ErrorCode = ErrorCode.Success;

            return result;
        }

        /// <summary>
        /// Re-queries the default soundtrack for the item behind ButtonGuid and writes it to that
        /// item and its children. It needs a personal scraper entry, the item and scraper ids.
        /// Without any of them, the stored id is left unchanged and the method reports
        /// NewSoundtrackFound false with Success.
        /// </summary>
        public static async Task<GetUpdatedSoundtrackResult> UpdateDefaultSoundtrackIfExist(GetUpdatedSoundtrackRequest getNewSoundtrack, Repository repository)
        {
            GetUpdatedSoundtrackResult result = new GetUpdatedSoundtrackResult();

            // look for a scraper id that corresponds to the entity
            Scraper personalScraper = ScraperIdsController.Instance.GetScraperByItemId(repository, getNewSoundtrack.ButtonGuid);

            // get the current entity
            Item item = repository.ItemRepository.GetItem(getNewSoundtrack.ButtonGuid);

            if (personalScraper != null && item != null)
            {
                ScraperName scraperName = ScraperNameConverter.Instance.StringScraperNameToEnum(personalScraper.ScraperName);
                ItemType itemType = ScraperIdsController.Instance.GetApiCommonItemTypeFromModelItemType(item.Type);

                //Query scraper to retrieve default soundtrack id.
                IdsGenericItem ids = ScraperIdsController.Instance.GetScraperIds(personalScraper.ScraperId, itemType, scraperName);
                if (ids != null)
                {
                    // newSoundtrackId is null when neither composed id finds a default, and that
                    // null is passed on to the repository update.
                    string newSoundtrackId = GetDefaultSoundtrackId(SoundtrackManagerFactory.Create(getNewSoundtrack.AuthKey, getNewSoundtrack.Collection), itemType, ids);

                    //Update default soundtrack id if new id exists or remove it.
                    bool updateSucceed = repository.ItemRepository.UpdateDefaultSoundtrackItemAndChild(getNewSoundtrack.ButtonGuid, newSoundtrackId);
                    // Changes are saved before updateSucceed is checked, so whatever the update
                    // wrote is persisted either way.
                    repository.SaveChanges();

                    if (updateSucceed)
                    {
                        result.NewSoundtrackFound = true;
                        result.SoundtrackId = newSoundtrackId;
                        result.ButtonsToRefresh = RefreshHelper.GetButtonRefreshActionsForMenus(repository, new Guid[] { getNewSoundtrack.ButtonGuid }, getNewSoundtrack.CurrentActiveMenus);
                        return result;
                    }
                }
            }
            //If the request didn't work don't touch soundtrack id because of possible offline server. 
            result.NewSoundtrackFound = false;
            result.SoundtrackId = null;
            result.ErrorCode = ErrorCode.Success;
            return result;
        }

		public static DeletePersonalSoundtrackResult DeletePersonnalSoundtrack(DeletePersonalSoundtrackRequest deletePersonalSoundtrackRequest)
		{
            DeletePersonalSoundtrackResult result = new DeletePersonalSoundtrackResult();
			result.ErrorCode = ErrorCode.Error;
			ISoundtrackManager soundtrackManager = SoundtrackManagerFactory.Create(deletePersonalSoundtrackRequest.AuthKey, deletePersonalSoundtrackRequest.Collection);
			// The manager's error code replaces the initial Error. The local item is cleared only
			// on Success, which for LocalSoundtrackManager means the cloud delete succeeded.
			// Otherwise no refresh list is built.
			result.ErrorCode = soundtrackManager.DeletePersonalSoundtrack(deletePersonalSoundtrackRequest.SoundtrackId);

            if (result.ErrorCode == ErrorCode.Success)
            {
                using (Repository repository = new Repository(new UserPaths(deletePersonalSoundtrackRequest.AuthKey, deletePersonalSoundtrackRequest.Collection)))
                {
                    repository.ItemRepository.DeletePersonnalSoundtrack(deletePersonalSoundtrackRequest.ButtonId);
                    repository.SaveChanges();

                    result.ButtonsToRefresh = RefreshHelper.GetButtonRefreshActionsForMenus(repository, new Guid[] { deletePersonalSoundtrackRequest.ButtonId }, deletePersonalSoundtrackRequest.CurrentActiveMenus);
                }
            }
			return result;
		}

        /// <summary>
        /// Looks up the user's personal soundtrack id in two steps. Example: with ZMediaDbId 42,
        /// the composed id is built from "42". If the server returns nothing, a second lookup uses
        /// the old composed id built from the whole IdsGenericItem. A null ZMediaDbId reaches the
        /// composer as null.
        /// </summary>
        public static string GetPersonnalSoundtrackId(ISoundtrackManager soundtrackManager, Guid userId, ItemType itemType, IdsGenericItem idsGenericItem)
        {
            string composedScraperId = ScraperIdsController.Instance.GetComposedScraperId(itemType, idsGenericItem.ZMediaDbId != null ? idsGenericItem.ZMediaDbId.GetValueOrDefault().ToString() : null);
            string soundtrackId = soundtrackManager.GetPersonnalSoundtrackId(userId.ToString(), composedScraperId);
            // Whitespace-only ids count as not found, so the fallback also runs after a failed
            // server call, which returns null.
            if (string.IsNullOrWhiteSpace(soundtrackId))
            {
                composedScraperId = ScraperIdsController.Instance.GetOldComposedScraperId(itemType, idsGenericItem);
                soundtrackId = soundtrackManager.GetPersonnalSoundtrackId(userId.ToString(), composedScraperId);
            }
            return soundtrackId;
        }

        /// <summary>
        /// Uses the same two-step lookup as GetPersonnalSoundtrackId, but for the scraper's default
        /// soundtrack, so no user is involved.
        /// </summary>
        public static string GetDefaultSoundtrackId(ISoundtrackManager soundtrackManager, ItemType itemType, IdsGenericItem idsGenericItem)
        {
            string composedScraperId = ScraperIdsController.Instance.GetComposedScraperId(itemType, idsGenericItem.ZMediaDbId != null ? idsGenericItem.ZMediaDbId.GetValueOrDefault().ToString() : null);
            string soundtrackId = soundtrackManager.GetDefaultSoundtrackId(composedScraperId);
            if (string.IsNullOrWhiteSpace(soundtrackId))
            {
                composedScraperId = ScraperIdsController.Instance.GetOldComposedScraperId(itemType, idsGenericItem);
                soundtrackId = soundtrackManager.GetDefaultSoundtrackId(composedScraperId);
            }
            return soundtrackId;
        }

        /// <summary>
        /// Finds the local item that matches a scanned soundtrack entry and sets its soundtrack id
        /// on it and its children, returning the repository's result. The item passed on may still
        /// be null when nothing matches.
        /// </summary>
        public static string UpdateSoundtrackItemIfExistsAndChild(SoundtrackEntryWithId soundtrackEntry, Repository repository)
        {
            //Database entries have been scanned by the box.
            Item item = null;
            // A non-folder entry with a ZMediaDbId is matched only by that id, with no fallback.
            // Folder entries and entries without that id use the external ids below.
            if (soundtrackEntry.ItemType != ItemType.Folder && !String.IsNullOrWhiteSpace(soundtrackEntry.ZMediaDbId))
            {
                item = ScraperIdsController.Instance.GetItemByScraperId(repository, soundtrackEntry.ZMediaDbId, ScraperName.ZMediaDb, ScraperIdsController.Instance.GetModelItemTypeFromApiCommonItemType(soundtrackEntry.ItemType));
            }
            //We don't find the item in the box but we have ids that we can try to find item on the box
            else
            {
                // The first hit wins: IMDb is searched as a Movie, then TMDb and TVDB as a TVShow,
                // each only while item is still null.
                if (!String.IsNullOrEmpty(soundtrackEntry.ImdbId))
                {
                    item = ScraperIdsController.Instance.GetItemByScraperId(repository, soundtrackEntry.ImdbId, ScraperName.Imdb, Renvetec.Models.Common.ItemType.Movie);
                }
                if (item == null && !String.IsNullOrEmpty(soundtrackEntry.TmdbId))
                {
                    item = ScraperIdsController.Instance.GetItemByScraperId(repository, soundtrackEntry.TmdbId, ScraperName.Tmdb, Renvetec.Models.Common.ItemType.TVShow);
                }
                if (item == null && !String.IsNullOrEmpty(soundtrackEntry.TvdbId))
                {
                    item = ScraperIdsController.Instance.GetItemByScraperId(repository, soundtrackEntry.TvdbId, ScraperName.TheTvdb, Renvetec.Models.Common.ItemType.TVShow);
                }
            }
            return repository.ItemRepository.UpdateSoundtrackItemIfExistsAndChild(soundtrackEntry.SoundtrackId, item);
        }
    }
}
