/*
 * Reads items and their related data from the shared Entities context. Item details come from
 * joining Items with Videos on their common Id. Paths and TV show names are resolved through Links
 * rows, either directly or via LinkRepository.GetParentId. Poster and background hashes are
 * gathered for all items or for recently modified ones. Parent categories are refreshed for each
 * CustomGroup parent of an item.
 */
using Renvetec.Models;
using System;
using Renvetec.Models.Common;
using System.Linq;
using Renvetec.DataAccessLayer.DataAccessObjects;
using System.Collections.Generic;

namespace Renvetec.DataAccessLayer.Repositories
{
    public partial class ItemRepository : RepositoryBase
    {
        /// <summary>
        /// The inner join keeps only items that also have a Videos row with the same Id, so an item
        /// without a video returns null, as does an unknown id; Rating is taken from Rating100 and
        /// Support from Container.
        /// </summary>
        public ItemInfo GetItemInfos(Guid id)
        {
            var item = Entities.Items;
            var video = Entities.Videos;
            var two = item.Join(video,
                                a => a.Id,
                                b => b.Id,
                                (a, b) => new { g = a, vid = b }
                               );
            return two.Where(h => h.g.Id == id).Select(a => new ItemInfo
                                                           {
                                                               Id = a.g.Id,
                                                               Type = a.g.Type,
                                                               Title = a.g.Title,
                                                               Creation = a.g.Creation,
                                                               Modification = a.g.Modification,
                                                               PosterHash = a.g.PosterHash,
                                                               Rating = a.vid.Rating100,
                                                               Actors = a.vid.Actors,
                                                               Directors = a.vid.Directors,
                                                               Path = a.vid.Path,
                                                               Support = a.vid.Container
                                                           }
                    ).FirstOrDefault();
        }

        public Item CreateItem(Item newItem)
        {
            // Only adds the entity to the Items set and hands back the same instance; nothing in
            // this method commits it.
            Entities.Items.Add(newItem);
            return newItem;
        }

        public Item GetItem(Guid itemGuid)
        {
            // Find looks the item up by primary key and returns null when no row matches.
            return Entities.Items.Find(itemGuid);
        }

        public IEnumerable<Item> GetItemsByIds(IEnumerable<Guid> ids)
        {
            // ids is an in-memory sequence, so this is a lazy Enumerable.Join. Results follow the
            // order of ids, a repeated id yields the item twice, and an id with no item is
            // dropped.
            var result = ids.Join(
                Entities.Items, id => id, item => item.Id, (id, item) => item
            );

            return result;
        }

        public string GetItemPath(Guid id)
        {
            // Null when no Videos row has this id.
            return Entities.Videos.Where(a => a.Id == id).Select(a => a.Path).FirstOrDefault();
        }

        public string GetAnyEpisodePathFromTvShow(Guid tvShowId)
        {
            // Keeps the show's episode links and joins them to Videos rows. With no ordering,
            // whichever matching row comes first is returned, or null if no episode has a video.
            return Entities.Links.Where(a => a.ParentId == tvShowId && a.Type == LinkType.TVShowToEpisode)
                .Join(Entities.Videos
                    , a => a.ChildId
                    , b => b.Id
                    , (a, b) => b.Path
                )
                .FirstOrDefault();
        }

        public string GetTvShowNameFromEpisode(Guid id)
        {
            var serieId = LinkRepository.GetParentId(id, LinkType.TVShowToEpisode);
            // If the resolved show id matches no item, the title comes back null.
            return Entities.Items.Where(item => item.Id == serieId).Select(item => item.Title).FirstOrDefault();
        }

        public Guid GetTvShowIdFromSeasonId(Guid seasonId)
        {
            var tvShowId = LinkRepository.GetParentId(seasonId, LinkType.TVShowToSeason);
            return tvShowId;
        }

        public Guid GetTvShowIdFromEpisodeId(Guid episodeId)
        {
            var tvShowId = LinkRepository.GetParentId(episodeId, LinkType.TVShowToEpisode);
            return tvShowId;
        }

        public List<string> GetAllPosterAndBackgroundHashes(DateTime date)
        {
            List<string> result = new List<string>();
            List<string> poster = Entities.Items.Select(a => a.PosterHash).ToList();
            List<string> backgorund = Entities.Items.Select(a => a.BackgroundHash).ToList();
            result.AddRange(poster);
            result.AddRange(backgorund);
            // Distinct merges hashes shared between items or between poster and background. For
            // example, three items with one common poster and three different backgrounds give
            // four strings.
            return result.Distinct().ToList();
        }

        public PicturePerfect[] GetPosterandBackgroundHash(DateTime date)
        {
            // Sorting by Modification before Take(250) makes the batch the earliest changes at or
            // after date. Item holds the item's Type.
            return Entities.Items
                .Where(a => a.Modification >= date).OrderBy(a=>a.Modification)
                .Select(a => new PicturePerfect
                {
                    BackgroundHash = a.BackgroundHash,
                    Date = a.Modification,
                    PosterHash = a.PosterHash,
                    Item = a.Type,
                })
                .Take(250)
                .ToArray();
        }

        public bool RefreshParentCategories(Guid itemId)
        {
            // Only CustomGroup parents get their categories recomputed. The loop stops at the
            // first failure and returns false, leaving later parents untouched. It returns true
            // when no parent fails, including when there are no parents.
            foreach (var parent in GetActivatedGroupeUnorderedParents(itemId))
            {
                if (parent.Type == ItemType.CustomGroup)
                {
                    if (!CategoryRepository.SetCategoriesFromChilds(parent))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
