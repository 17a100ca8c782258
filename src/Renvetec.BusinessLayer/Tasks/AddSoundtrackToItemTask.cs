/*
 * Attaches an uploaded soundtrack to a library item and then uploads it through RenvetecClient.
 * AddSoundtrackToItemAndMutualise first moves season and episode buttons up to their show and
 * removes the item's previous personal soundtrack. It then saves the new bytes under a generated
 * id and records that id on the item, and on its children for TV types. Last, it starts
 * MutualisationSoundtrack in the background.
 */
using System;
using Renvetec.Api.Common.UdpMessage;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.Soundtracks;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using Renvetec.ScraperIdsManagement;

namespace Renvetec.BusinessLayer.Tasks
{
    public class AddSoundtrackToItemTask
    {
        /// <summary>
        /// Keeps the class from being created directly; every member is static.
        /// </summary>
        protected AddSoundtrackToItemTask()
        {
        }

        public static async Task<string> AddSoundtrackToItemAndMutualise(AddSoundtrackToItemRequest addSoundtrackToItemRequest, Repository repository)
        {
            var itemIdToAssociate = GetItemToAssociateSoundtrack(addSoundtrackToItemRequest, repository);

            var item = repository.ItemRepository.GetItem(itemIdToAssociate);

            string lastSoundtrack = null;

            var soundtrackManager = SoundtrackManagerFactory.Create(addSoundtrackToItemRequest.AuthKey, addSoundtrackToItemRequest.Collection);

            if (item != null && item.PersonalSoundtrackId != null)
            {
                lastSoundtrack = item.PersonalSoundtrackId.ToString();
            }
            // Runs even when the item has no soundtrack, with lastSoundtrack still null.
            soundtrackManager.DeleteIfExists(lastSoundtrack);

            var composedScraperId = await ScraperIdsController.Instance.GetComposedScraperIdByItemId(repository, itemIdToAssociate);
            if (string.IsNullOrEmpty(composedScraperId))
            {
                // Items without a composed scraper id fall back to their own Guid string, which
                // then also appears in the soundtrack id and the upload.
                composedScraperId = itemIdToAssociate.ToString();
            }
            // Gives the form AuthKey_scraperId_ticks, where the DateTime.Now.Ticks suffix
            // separates successive soundtracks for the same user and item.
            var soundtrackId = $"{addSoundtrackToItemRequest.AuthKey}_{composedScraperId}_{DateTime.Now.Ticks}";

            // A null or malformed BytesInBase64 throws here, after DeleteIfExists has run and
            // before anything is written to the repository.
            soundtrackManager.SaveSoundtrack(addSoundtrackToItemRequest.AuthKey.ToString(), composedScraperId, soundtrackId, Convert.FromBase64String(addSoundtrackToItemRequest.BytesInBase64), false, addSoundtrackToItemRequest.Comment);

            AddSoundtrackToItemAndChild(addSoundtrackToItemRequest, repository, itemIdToAssociate, soundtrackId);

            // Starts the upload without awaiting it: soundtrackId comes back at once, and the
            // caller never sees an exception thrown inside the task. The upload is skipped while
            // the runtime type is Unknown.
            if (RenvetecController.ServerRuntimeType != ServerRuntimeType.Unknown)
            {
                Task.Run(() =>
                {
                    MutualisationSoundtrack(addSoundtrackToItemRequest, lastSoundtrack, composedScraperId, soundtrackId);
                });
            }

            return soundtrackId;
        }

        /// <summary>
        /// Both additions are persisted by the single SaveChanges at the end. For season and
        /// episode buttons itemIdToAssociate is already the show id, so the children updated are
        /// the show's.
        /// </summary>
        private static void AddSoundtrackToItemAndChild(AddSoundtrackToItemRequest addSoundtrackToItemRequest, Repository repository, Guid itemIdToAssociate, string soundtrackId)
        {
            // add soundtrack to the item
            repository.ItemRepository.AddSoundtrackToItem(itemIdToAssociate, soundtrackId);

            switch (addSoundtrackToItemRequest.ButtonType)
            {
                case ButtonType.TVShow:
                case ButtonType.TVShowSeason:
                case ButtonType.TVShowEpisode:
                    // add soundtrack to childrens
                    repository.ItemRepository.AddSoundtrackToItemChild(itemIdToAssociate, soundtrackId);
                    break;
            }

            repository.SaveChanges();
        }



        /// <summary>
        /// Season and episode buttons are redirected to their parent show; TVShow and every other
        /// type use ButtonGuid unchanged.
        /// </summary>
        private static Guid GetItemToAssociateSoundtrack(AddSoundtrackToItemRequest addSoundtrackToItemRequest, Repository repository)
        {
            Guid itemIdToAssociate;
            switch (addSoundtrackToItemRequest.ButtonType)
            {
                case ButtonType.TVShowSeason:
                    itemIdToAssociate = repository.ItemRepository.GetTvShowIdFromSeasonId(addSoundtrackToItemRequest.ButtonGuid);
                    break;
                case ButtonType.TVShowEpisode:
                    itemIdToAssociate = repository.ItemRepository.GetTvShowIdFromEpisodeId(addSoundtrackToItemRequest.ButtonGuid);
                    break;
                default:
                    itemIdToAssociate = addSoundtrackToItemRequest.ButtonGuid;
                    break;
            }
            return itemIdToAssociate;
        }


        /// <summary>
        /// Sends the same soundtrack to UploadSoundtrack and decodes BytesInBase64 a second time.
        /// LastSoundtrackId is null when the item had no earlier soundtrack.
        /// </summary>
        public static void MutualisationSoundtrack(AddSoundtrackToItemRequest addSoundtrackToItemRequest, string lastSoundtrack, string scraperId, string soundtrackId)
        {
            var client = new RenvetecClient();
            var uploadSoundtrackRequest = new UploadSoundtrackRequest
            {
                ApiKey = addSoundtrackToItemRequest.ApiKey,
                AuthKey = addSoundtrackToItemRequest.AuthKey,
                Comment = addSoundtrackToItemRequest.Comment,
                IsChecked = false,
                ScraperId = scraperId,
                SoundtrackId = soundtrackId,
                LastSoundtrackId = lastSoundtrack
            };

            client.UploadSoundtrack(uploadSoundtrackRequest, Convert.FromBase64String(addSoundtrackToItemRequest.BytesInBase64));
        }
    }
}
