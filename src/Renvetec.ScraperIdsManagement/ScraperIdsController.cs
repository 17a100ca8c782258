/*
 * Gathers the ids of one item in TMDB, IMDB, TheTVDB and ZMediaDb by combining the collection's
 * scraper rows with lookups through IScraperIdsRepository. GetScraperIds starts from one known id,
 * merges the rows of the matching collection item, finds the ZMediaDb id, then asks the repository
 * for each id still missing. GetIdsByItemId does the same starting from an item's rows. SetId and
 * GetId map each scraper name to one field of IdsGenericItem, and Renvetec and ZMediaDb share the
 * numeric ZMediaDbId. Repository calls wait on their tasks with GetAwaiter().GetResult(), so these
 * methods block their caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using ItemType = Renvetec.Api.Common.ItemType;
using ModelItemType = Renvetec.Models.Common.ItemType;
using ScraperName = Renvetec.Models.Common.ScraperName;

namespace Renvetec.ScraperIdsManagement
{
    /// <summary>
    /// The ids of an item in the scrapers: the scraper rows of the collection, completed by the cloud,
    /// which knows the id of each item in every scraper (its own id is the ZMediaDb id)
    /// </summary>
    public class ScraperIdsController
    {
        public static ScraperIdsController Instance { get; } = new ScraperIdsController();

        #region Item types
        public ItemType GetApiCommonItemTypeFromModelItemType(ModelItemType itemType)
        {
            // The two ItemType enums are converted by numeric value, not by name, so a member maps
            // to whichever member of the other enum has the same number.
            return (ItemType)(int)itemType;
        }

        public ModelItemType GetModelItemTypeFromApiCommonItemType(ItemType itemType)
        {
            return (ModelItemType)(int)itemType;
        }
        #endregion

        #region Ids
        /// <summary>
        /// All the ids of the item whose id is known in one scraper
        /// </summary>
        public IdsGenericItem GetScraperIds(string id, ItemType itemType, ScraperName scraperName, Repository repository = null)
        {
            if (string.IsNullOrWhiteSpace(id))
                return null;

            var ids = new IdsGenericItem();
            // Seeds the result with the id given; for ZMediaDb or Renvetec, a non-numeric id is
            // dropped by SetId and ZMediaDbId stays null.
            SetId(ids, scraperName, id);

            if (repository != null)
            {
                var item = GetItemByScraperId(repository, id, scraperName, GetModelItemTypeFromApiCommonItemType(itemType));
                // Merge only fills empty fields, so the id passed in wins over a different value
                // for the same scraper in the item's rows.
                if (item != null)
                    Merge(ids, GetIdsByItemId(repository, item.Id));
            }

            // The repository is asked only when neither the given id nor the item's rows yielded a
            // ZMediaDb id.
            ids.ZMediaDbId = ids.ZMediaDbId ?? GetZMediaDbId(id, scraperName);
            return CompleteFromCloud(ids);
        }

        /// <summary>
        /// The ZMediaDb id of an id of a scraper: the id itself for a ZMediaDb (Renvetec) id, else the one the cloud gives
        /// </summary>
        private static long? GetZMediaDbId(string id, ScraperName scraperName)
        {
            var ids = new IdsGenericItem();
            SetId(ids, scraperName, id);
            ScraperIdType idType;
            // Returns early when the id already is a ZMediaDb id, or when the scraper has no id
            // type (e.g. Unknown), which yields null.
            if (ids.ZMediaDbId.HasValue || !TryGetScraperIdType(scraperName, out idType))
                return ids.ZMediaDbId;

            var zMediaDbId = ServiceLocator.Current.GetInstance<IScraperIdsRepository>().GetScraperId(id, idType, ScraperIdType.ZMediaDb).GetAwaiter().GetResult();
            long value;
            // Only a Success answer with a numeric value counts: "12345" gives 12345, while
            // NotFound or "abc" give null.
            if (zMediaDbId != null && zMediaDbId.ErrorCode == ErrorCode.Success && long.TryParse(zMediaDbId.ScraperIdValueResult, out value))
                return value;
            return null;
        }

        /// <summary>
        /// The ids of the other scrapers that the cloud links to the ZMediaDb id, when it is known
        /// </summary>
        private static IdsGenericItem CompleteFromCloud(IdsGenericItem ids)
        {
            // Without a ZMediaDb id there is nothing to look the other ids up from.
            if (!ids.ZMediaDbId.HasValue)
                return ids;
            var scraperIdsRepository = ServiceLocator.Current.GetInstance<IScraperIdsRepository>();
            ScraperIdType idType;
            // One request per kind still missing: with only TmdbId known, IMDB and TheTVDB are
            // asked, two calls.
            foreach (var other in new[] { ScraperName.Tmdb, ScraperName.Imdb, ScraperName.TheTvdb }.Where(k => GetId(ids, k) == null))
            {
                // The returned bool is ignored because all three names iterated here have an id
                // type.
                TryGetScraperIdType(other, out idType);
                var otherId = scraperIdsRepository.GetScraperId(ids.ZMediaDbId.Value.ToString(), ScraperIdType.ZMediaDb, idType).GetAwaiter().GetResult();
                // A failed or NotFound answer leaves that field null.
                if (otherId != null && otherId.ErrorCode == ErrorCode.Success)
                    SetId(ids, other, otherId.ScraperIdValueResult);
            }
            return ids;
        }

        /// <summary>
        /// The ids of an item from its scraper rows; null when it has none
        /// </summary>
        public IdsGenericItem GetIdsByItemId(Repository repository, Guid itemId)
        {
            var scrapers = repository.Entities.Scrapers.Where(k => k.ItemId == itemId).ToArray();
            if (scrapers.Length == 0)
                return null;

            var ids = new IdsGenericItem();
            foreach (var scraper in scrapers)
            {
                // Names written in older spellings are normalised; an unrecognised name becomes
                // Unknown, which SetId ignores. When two rows share a scraper, the later row
                // overwrites the earlier.
                SetId(ids, ScraperNameConverter.Instance.StringScraperNameToEnum(scraper.ScraperName), scraper.ScraperId);
            }
            return CompleteFromCloud(ids);
        }

        public Scraper GetScraperByItemId(Repository repository, Guid itemId)
        {
            return repository.ItemRepository.GetScraperByItemId(itemId);
        }

        public Item GetItemByScraperId(Repository repository, string scraperId, ScraperName scraperName, ModelItemType itemType)
        {
            if (string.IsNullOrWhiteSpace(scraperId))
                return null;
            var item = repository.ItemRepository.ItemByScraperId(scraperId, scraperName.ToString(), itemType);
            // For Renvetec the id already is the ZMediaDb id, so the second lookup would only
            // repeat the first.
            if (item != null || scraperName == ScraperName.Renvetec)
                return item;
            // The scan stores identified items under their ZMediaDb id (scraper Renvetec)
            var zMediaDbId = GetZMediaDbId(scraperId, scraperName);
            // Second try: the same item stored under its ZMediaDb id with scraper name Renvetec.
            return zMediaDbId == null ? null : repository.ItemRepository.ItemByScraperId(zMediaDbId.ToString(), ScraperName.Renvetec.ToString(), itemType);
        }

        /// <summary>
        /// The saga (group) made for a collection of the scraper
        /// </summary>
        public Item GetSagaItemByRenvetecId(Repository repository, string collectionId)
        {
            // The scraper name is not filtered, so any scraper row whose ScraperId equals
            // collectionId and belongs to a CustomGroup item matches; the first one is returned.
            return repository.Entities.Scrapers
                .Join(repository.Entities.Items, scraper => scraper.ItemId, item => item.Id, (scraper, item) => new { scraper, item })
                .Where(k => k.scraper.ScraperId == collectionId && k.item.Type == ModelItemType.CustomGroup)
                .Select(k => k.item)
                .FirstOrDefault();
        }
        #endregion

        #region Composed ids (keys of the soundtracks and animated backgrounds)
        public string GetComposedScraperId(ItemType itemType, string zMediaDbId)
        {
            // The item type's enum name is joined to the id, so a member named Movie with "42"
            // gives "Movie_42".
            return string.IsNullOrWhiteSpace(zMediaDbId) ? null : itemType + "_" + zMediaDbId;
        }

        /// <summary>
        /// The key of the versions before the ZMediaDb ids: the TMDB id, else the TVDB id, else the IMDB id
        /// </summary>
        public string GetOldComposedScraperId(ItemType itemType, IdsGenericItem ids)
        {
            // ?? only skips null, so an empty TmdbId is chosen over a TheTVDB id and then gives
            // null below.
            var id = ids?.TmdbId ?? ids?.TheTvdbId ?? ids?.ImdbId;
            return string.IsNullOrWhiteSpace(id) ? null : itemType + "_" + id;
        }

        public async Task<string> GetComposedScraperIdByItemId(Repository repository, Guid itemId)
        {
            var item = repository.ItemRepository.GetItem(itemId);
            if (item == null)
                return null;

            var itemType = GetApiCommonItemTypeFromModelItemType(item.Type);
            var ids = GetIdsByItemId(repository, itemId);
            // The ZMediaDb key is preferred; the old key is used only when no ZMediaDb id is
            // known. Nothing is awaited, so the method completes synchronously.
            return GetComposedScraperId(itemType, ids?.ZMediaDbId?.ToString()) ?? GetOldComposedScraperId(itemType, ids);
        }
        #endregion

        #region Private
        private static bool TryGetScraperIdType(ScraperName scraperName, out ScraperIdType idType)
        {
            // Callers must check the result: on false, idType is still set to ZMediaDb.
            switch (scraperName)
            {
                case ScraperName.Tmdb:
                    idType = ScraperIdType.TMDB;
                    return true;
                case ScraperName.Imdb:
                    idType = ScraperIdType.IMDB;
                    return true;
                case ScraperName.TheTvdb:
                    idType = ScraperIdType.TheTVDB;
                    return true;
                case ScraperName.ZMediaDb:
                case ScraperName.Renvetec:
                    idType = ScraperIdType.ZMediaDb;
                    return true;
                default:
                    idType = ScraperIdType.ZMediaDb;
                    return false;
            }
        }

        private static string GetId(IdsGenericItem ids, ScraperName scraperName)
        {
            switch (scraperName)
            {
                case ScraperName.Tmdb: return ids.TmdbId;
                case ScraperName.Imdb: return ids.ImdbId;
                case ScraperName.TheTvdb: return ids.TheTvdbId;
                case ScraperName.ZMediaDb:
                // Renvetec and ZMediaDb both read the single numeric ZMediaDbId.
                case ScraperName.Renvetec: return ids.ZMediaDbId?.ToString();
                default: return null;
            }
        }

        private static void SetId(IdsGenericItem ids, ScraperName scraperName, string id)
        {
            long zMediaDbId;
            switch (scraperName)
            {
                case ScraperName.Tmdb: ids.TmdbId = id; break;
                case ScraperName.Imdb: ids.ImdbId = id; break;
                case ScraperName.TheTvdb: ids.TheTvdbId = id; break;
                case ScraperName.ZMediaDb:
                case ScraperName.Renvetec:
                    // A non-numeric id is ignored and any ZMediaDbId already set is kept.
                    if (long.TryParse(id, out zMediaDbId))
                        ids.ZMediaDbId = zMediaDbId;
                    break;
            }
        }

        private static void Merge(IdsGenericItem ids, IdsGenericItem known)
        {
            // A null known set, as GetIdsByItemId returns for an item without rows, changes
            // nothing.
            if (known == null)
                return;
            ids.TmdbId = ids.TmdbId ?? known.TmdbId;
            ids.ImdbId = ids.ImdbId ?? known.ImdbId;
            ids.TheTvdbId = ids.TheTvdbId ?? known.TheTvdbId;
            ids.ZMediaDbId = ids.ZMediaDbId ?? known.ZMediaDbId;
        }
        #endregion
    }
}
