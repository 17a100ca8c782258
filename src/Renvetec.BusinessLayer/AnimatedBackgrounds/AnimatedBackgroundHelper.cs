/*
 * Works out which animated background belongs to a library item and returns its bytes.
 * GetAnimatedBackgroundInfo starts from the requested item, swapping an episode for its TV show.
 * It follows the item's scraper to its ZMediaDb id and builds a key from the item type and that
 * id. A manager from AnimatedBackgroundManagerFactory turns the key into a background id, which is
 * then written to the item through the repository. GetAnimatedBackgroundFromServerOrCloud returns
 * the bytes as base64, read through the manager on a media server and otherwise downloaded through
 * RenvetecClient.
 */
namespace Renvetec.BusinessLayer.AnimatedBackgrounds
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Renvetec.Api.Common;
    using Renvetec.Api.Common.Requests;
    using Renvetec.Api.Common.Results;
    using Renvetec.BusinessLayer.Api;
    using Renvetec.DataAccessLayer.Repositories;
    using Renvetec.Models;
    using Renvetec.ScraperIdsManagement;

    public static class AnimatedBackgroundHelper
    {
        #region Animated backgrounds

        /// <summary>
        /// Returns a background id with its modification ticks only when the stored id on the item
        /// actually changed; every other path ends in the shared default block at the bottom.
        /// </summary>
        public static async Task<GetAnimatedBackgroundInfoResult> GetAnimatedBackgroundInfo(GetAnimatedBackgroundInfoRequest getAnimatedBackgroundInfoRequest, Repository repository)
        {
            GetAnimatedBackgroundInfoResult result = new GetAnimatedBackgroundInfoResult();

            //Determine from which item the animated background should be fetched.
            Item item = repository.ItemRepository.GetItem(getAnimatedBackgroundInfoRequest.ButtonGuid);
            // Episodes have no background of their own, so the parent show is used; if the show
            // lookup returns null, the later null checks send the call to the default result.
            if (item != null && item.Type == Renvetec.Models.Common.ItemType.TVShowEpisode)
            {
                //Retrieve the tvshow from the episode.
                item = repository.ItemRepository.GetItem(repository.ItemRepository.GetTvShowIdFromEpisodeId(item.Id));
            }

            Scraper scraper = null;
            if (item != null)
            {
                //Retrieve scraper for current item.
                scraper = ScraperIdsController.Instance.GetScraperByItemId(repository, item.Id);
            }

            if (scraper != null && item != null)
            {
                var scraperType = ScraperNameConverter.Instance.StringScraperNameToEnum(scraper.ScraperName);
                var itemType = ScraperIdsController.Instance.GetApiCommonItemTypeFromModelItemType(item.Type);
                //Retrieve scraper ids for current scraper.
                IdsGenericItem scraperIds = ScraperIdsController.Instance.GetScraperIds(scraper.ScraperId, itemType, scraperType);

                if (scraperIds != null)
                {
                    // Without a ZMediaDb id no key can be built, so the item keeps whatever
                    // background id it already has and the default result is returned.
                    if (scraperIds.ZMediaDbId.HasValue)
                    {
                        var animatedBackgroundManager = AnimatedBackgroundManagerFactory.Create(getAnimatedBackgroundInfoRequest.AuthKey, getAnimatedBackgroundInfoRequest.Collection);
                        var animatedBackgroundId = GetAnimatedBackgroundId(animatedBackgroundManager, itemType, scraperIds.ZMediaDbId.ToString());
                        // The key is the item type's enum name, an underscore, then the id, so id
                        // 42 gives the type name followed by "_42"; the same key is used below for
                        // the ticks lookup.
                        var animatedBackgroundScraperId = GetAnimatedBackgroundScraperId(itemType, scraperIds.ZMediaDbId.ToString());

                        //The AnimatedBackgroundId has to be updated, not just when it is null, but also when it is different => File has been updated
                        //So if the ID has changed then we update it.

                        bool hasUpdateAnimatedBackground = repository.ItemRepository.UpdateAnimatedBackgroundItem(item.Id, animatedBackgroundId);
                        // Changes are saved before the flag is checked, so the repository's update
                        // is persisted even when it reports no change.
                        repository.SaveChanges();

                        // When the repository reports no change, the caller receives the default
                        // result with a null id rather than the unchanged id.
                        if (hasUpdateAnimatedBackground)
                        {
                            // The ticks are queried with the scraper key, not with the resolved
                            // background id.
                            var animatedBackgroundLastModificationTicks = animatedBackgroundManager.GetAnimatedBackgroundLastModificationTicks(animatedBackgroundScraperId);

                            result.AnimatedBackgroundId = animatedBackgroundId;
                            result.LastModificationTicks = animatedBackgroundLastModificationTicks;
                            return result;
                        }
                    }
                }
            }
            // DateTime.MinValue.Ticks is 0, and this block reports Success even when no item,
            // scraper, ids or changed background was found.
            result.LastModificationTicks = DateTime.MinValue.Ticks;
            result.AnimatedBackgroundId = null;
            result.ErrorCode = ErrorCode.Success;
            return result;
        }
        /// <summary>
        /// Builds the same key as GetAnimatedBackgroundScraperId and hands it to the manager, which
        /// returns the stored background id or null.
        /// </summary>
        public static string GetAnimatedBackgroundId(IAnimatedBackgroundManager animatedBackgroundManager, ItemType itemType, string zMediaDbId)
        {
            var animatedBackgroundScraperId = GetAnimatedBackgroundScraperId(itemType, zMediaDbId != null ? zMediaDbId.ToString() : null);
            return animatedBackgroundManager.GetAnimatedBackgroundId(animatedBackgroundScraperId);
        }
        public static string GetAnimatedBackgroundScraperId(ItemType itemType, string zMediaDbId)
        {
            // String concatenation treats a null id as empty, so a null id yields the type name
            // followed by a bare underscore.
            return itemType + "_" + zMediaDbId;
        }

        public static async Task<GetAnimatedBackgroundResult> GetAnimatedBackgroundFromServerOrCloud(GetAnimatedBackgroundRequest getAnimatedBackgroundRequest)
        {
            GetAnimatedBackgroundResult getAnimatedBackgroundResult = new GetAnimatedBackgroundResult();
            // The code starts as Exception and is set to Success only once bytes are in hand.
            getAnimatedBackgroundResult.ErrorCode = ErrorCode.Exception;
            var animatedBackgroundManager = AnimatedBackgroundManagerFactory.Create(getAnimatedBackgroundRequest.AuthKey, getAnimatedBackgroundRequest.Collection);

            // Only a process running as a media server reads the bytes locally; any other runtime
            // type takes the cloud download below.
            if (RenvetecController.ServerRuntimeType == Renvetec.Api.Common.UdpMessage.ServerRuntimeType.MediaServer)
            {
                var bytesAsArray = animatedBackgroundManager.ReadAllBytes(getAnimatedBackgroundRequest.AnimatedBackgroundId);
                // A null byte array leaves the Exception code in place and returns no data.
                if (bytesAsArray == null)
                {
                    return getAnimatedBackgroundResult;
                }
                getAnimatedBackgroundResult.BytesInBase64 = System.Convert.ToBase64String(bytesAsArray);
                getAnimatedBackgroundResult.ErrorCode = ErrorCode.Success;
                return getAnimatedBackgroundResult;
            }

            var result = DownloadAnimatedBackgroundFromCloud(getAnimatedBackgroundRequest, animatedBackgroundManager);
            return result;
        }

        private static GetAnimatedBackgroundResult DownloadAnimatedBackgroundFromCloud(GetAnimatedBackgroundRequest getAnimatedBackgroundRequest, IAnimatedBackgroundManager animatedBackgroundManager)
        {
            GetAnimatedBackgroundResult getAnimatedBackgroundResult = new GetAnimatedBackgroundResult()
            {
                ErrorCode = ErrorCode.Exception
            };

            var renvetecClient = new RenvetecClient();
            var result = renvetecClient.DownloadAnimatedBackground(getAnimatedBackgroundRequest.AnimatedBackgroundId);

            // A failed call and a success with no data are both reported as Exception, so callers
            // never get Success with an empty payload.
            if (result.ErrorCode != ErrorCode.Success || string.IsNullOrEmpty(result.BytesInBase64))
            {
                return getAnimatedBackgroundResult;
            }

            // The base64 text is passed through as received, without decoding or checking it.
            getAnimatedBackgroundResult.BytesInBase64 = result.BytesInBase64;
            getAnimatedBackgroundResult.ErrorCode = ErrorCode.Success;

            return getAnimatedBackgroundResult;
        }

        #endregion

    }
}
