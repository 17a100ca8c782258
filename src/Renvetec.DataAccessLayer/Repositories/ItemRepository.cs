/*
 * Reads and updates items, the typed parent-child links between them, scraper records and per-user
 * playback state through the Entities context inherited from RepositoryBase. Show, season and
 * episode relationships are resolved through LinkRepository, and a link's Position gives an item's
 * place under its parent. The methods that change data edit the entities they load or add new ones
 * to the context, and none of them calls a save here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Repositories
{
    public partial class ItemRepository : RepositoryBase
    {
        private HashSet<string> _alreadyDelete;


        public ItemRepository(Repository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Follows links of every type whose parent is id, with no filter on disabled items and no
        /// ordering, so an id appears once per link.
        /// </summary>
        public Guid[] GetUnorderedChilds(Guid id)
        {
            return Entities.Links.Where(k => k.ParentId == id).Select(k => k.ChildId).ToArray();
        }

        /// <summary>
        /// Retargets the scraper records that match scraperId and scraperName, for items of
        /// itemType, to updateScraperName with renvetecId stored as text; for example, renvetecId
        /// 42 becomes ScraperId "42".
        /// </summary>
        public void UpdateScraperIdToRenvetecId(string scraperId, ItemType itemType, string scraperName, int? renvetecId, string updateScraperName)
        {

            // If the names already match there is nothing to rename, and without a renvetecId
            // there is no value to store.
            if (string.Equals(scraperName, updateScraperName) || !renvetecId.HasValue)
            {
                return;
            }

            // The join to Items is what lets the filter on item type apply, since the type lives
            // on the item and not on the scraper row.
            var query = from g in Entities.Scrapers
                        join item in Entities.Items on g.ItemId equals item.Id
                        where g.ScraperId == scraperId
                        && g.ScraperName == scraperName
                        && item.Type == itemType
                        select g;

            var result = query.ToList();
            if (result == null)
            {
                return;
            }

            foreach (var scraper in result)
            {
                if (result != null)
                {
                    scraper.ScraperId = renvetecId.ToString();
                    scraper.ScraperName = updateScraperName;
                }
            }
        }

        /// <summary>
        /// Yields null when the item or its Video row is missing, and SingleOrDefault throws if the
        /// join matches more than one row.
        /// </summary>
        public Video GetLoadVideo(Guid id)
        {
            var query = from k in Entities.Items
                        join vid in Entities.Videos on k.Id equals vid.Id
                        where k.Id == id
                        select vid;

            return query.SingleOrDefault();
        }


        /// <summary>
        /// The episode's TVShowToEpisode link gives the show id, and the null-conditional yields
        /// null when GetItem returns no item.
        /// </summary>
        public string GetTitleTvShowfromEpisode(Guid id)
        {
            var tvshowId = LinkRepository.GetParentId(id, LinkType.TVShowToEpisode);
            return GetItem(tvshowId)?.Title;
        }

        /// <summary>
        /// Uses one link lookup and one item fetch for the distinct show ids, then an inner join,
        /// so an episode whose show item is not found is left out; for example, episodes A and B in
        /// show S fetch S once and map both to its title.
        /// </summary>
        public Dictionary<Guid, string> GetTitleTvShowsfromEpisodes(IEnumerable<Guid> ids)
        {
            Dictionary<Guid, Guid> episodeIdsToTvShowsIds = LinkRepository.GetParentsIdsLinkedWithChildren(ids, LinkType.TVShowToEpisode);

            var itemsTvShows = GetItemsByIds(episodeIdsToTvShowsIds.Select((s) => s.Value).Distinct());

            return episodeIdsToTvShowsIds.Join(itemsTvShows, (episodeIdToTvShowsId) => episodeIdToTvShowsId.Value, (tvShowItem) => tvShowItem.Id, (episodeIdToTvShowsId, tvShowItem) => new { Key = episodeIdToTvShowsId.Key, Title = tvShowItem.Title }).ToDictionary((t) => t.Key, (t) => t.Title);
        }

        public Guid GetIdTvShow(Guid id)
        {
            var tvshowId = LinkRepository.GetParentId(id, LinkType.TVShowToEpisode);
            return GetItem(tvshowId).Id;
        }

        /// <summary>
        /// Keeps items of itemType that have no ItemsCategories row, projecting only Id and Title;
        /// the array is built before the Tuples, so they are created in memory.
        /// </summary>
        public Tuple<Guid, string>[] GetItemIdWithoutCategories(ItemType itemType)
        {
            var unorderedCategoryQuery = from item in Repository.Entities.Items
                                         where item.Type == itemType
                                                && Repository.Entities.ItemsCategories.Any(itemCategory => itemCategory.ItemId == item.Id) == false
                                         select new { Id = item.Id, Title = item.Title };

            var tuples = unorderedCategoryQuery.ToArray().Select(k => new Tuple<Guid, string>(k.Id, k.Title));

            return tuples.ToArray();
        }

        /// <summary>
        /// Takes two hops: the episode's SeasonToEpisode link gives the season id, and that
        /// season's TVShowToSeason Position is returned, so episode E in a season at Position 2
        /// gives 2.
        /// </summary>
        public int GetSeasonPositionTvShowfromEpisode(Guid id)
        {
            var link = LinkRepository.GetLinkByChild(id, LinkType.SeasonToEpisode);
            var link2 = LinkRepository.GetLinkByChild(link.ParentId, LinkType.TVShowToSeason);
            return link2.Position;
        }

        public int GetEpisodePositionfromEpisode(Guid id)
        {
            var link = LinkRepository.GetLinkByChild(id, LinkType.SeasonToEpisode);
            return link.Position;
        }

        /// <summary>
        /// Here id is a season id, looked up directly by its TVShowToSeason link.
        /// </summary>
        public int GetSeasonPositionTvShow(Guid id)
        {
            var link = LinkRepository.GetLinkByChild(id, LinkType.TVShowToSeason);
            return link.Position;
        }

        /// <summary>
        /// Inserts or updates on the (mediaId, userId) pair; a new row gets a fresh Id, and the
        /// position, audio and subtitle are written in both cases.
        /// </summary>
        public void SetPlayInfo(Guid mediaId, Guid userId, string audio, string subtitle, int position)
        {
            var playInfo = GetPlayInfo(mediaId, userId);

            if (playInfo == null)
            {
                playInfo = new PlayInfo() { Id = Guid.NewGuid(), UserId = userId, ItemId = mediaId };

                Entities.PlayInfos.Add(playInfo);
            }

            playInfo.Position = position;
            playInfo.Audio = audio;
            playInfo.Subtitle = subtitle;
        }

        /// <summary>
        /// FirstOrDefault returns the first match and does not throw when more than one row shares
        /// the pair.
        /// </summary>
        public PlayInfo GetPlayInfo(Guid mediaId, Guid userId)
        {
            return Entities.PlayInfos.Where(k => k.ItemId == mediaId && k.UserId == userId).FirstOrDefault();
        }

        /// <summary>
        /// Returns the ids whose flag was set, or null if the item is not found; for a show or
        /// season it also updates the children reached by links of the three listed types whose
        /// parent is this item, one level deep.
        /// </summary>
        public Guid[] SetIsAllowedForChildrenBooleean(Guid itemId, bool allowedForChildren)
        {
            var idsModified = new List<Guid>();

            var item = GetItem(itemId);
            if (item == null)
            {
                return null;
            }

            item.IsAllowedForChildren = allowedForChildren;

            idsModified.Add(itemId);

            if (item.Type == ItemType.TVShowSeason || item.Type == ItemType.TVShow)
            {
                var linkWanted = new[] { LinkType.TVShowToEpisode, LinkType.TVShowToSeason, LinkType.SeasonToEpisode };
                foreach (var link in Repository.LinkRepository.GetLinksByParent(item.Id, linkWanted))
                {
                    var itemChild = GetItem(link.ChildId);

                    if (itemChild != null)
                    {
                        idsModified.Add(itemChild.Id);
                        itemChild.IsAllowedForChildren = allowedForChildren;
                    }
                }
            }
            return idsModified.ToArray();
        }

        /// <summary>
        /// Counts links of type childWanted under id whose child item is not disabled.
        /// </summary>
        public int GetActivatedGroupeChildsCount(Guid id, LinkType childWanted)
        {
            var query = from link in Entities.Links
                        join item in Entities.Items on link.ChildId equals item.Id
                        where link.ParentId == id
                        && item.IsDisabled == false
                        && link.Type == childWanted
                        select link.Id;

            if (query == null)
            {
                return 0;
            }

            return query.Count();
        }

        /// <summary>
        /// Uses the same filter as the count above but returns the child ids, with no ordering
        /// applied.
        /// </summary>
        public Guid[] GetUnorderedActivatedChildsIds(Guid id, LinkType childWanted)
        {
            var query = from k in Entities.Links
                        join child in Entities.Items on k.ChildId equals child.Id
                        where k.ParentId == id
                        && child.IsDisabled == false
                        && k.Type == childWanted
                        select k.ChildId;

            return query.ToArray();
        }
    }
}
