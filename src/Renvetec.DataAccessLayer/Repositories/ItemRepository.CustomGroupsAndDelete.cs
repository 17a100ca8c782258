/*
 * Manages custom groups of items and the removal of items from the shared Entities context. A
 * custom group is an item of type CustomGroup whose members are attached by GroupToItem links. The
 * create, update and enable-state methods keep the group's Creation, Modification and IsDisabled
 * in step with those members. Deleting an item cascades to items that share its video hash or sit
 * under it as seasons and episodes. It also records the paths of deleted videos, keyed by a SHA-1
 * of the path, and returns the ids that callers must refresh. The file also holds scraper lookups
 * and title and people searches.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Renvetec.Common;
using Renvetec.DataAccessLayer.DataAccessObjects;
using Renvetec.Framework;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Repositories
{
    public partial class ItemRepository : RepositoryBase
    {
        /// <summary>
        ///     Retourne tout les fils d'un élément de la base de données utilisé de préférences pour les Groupes.
        ///     Cette fonction trie les éléments de la manière suivante:
        ///     - Si le titre de l'élément courrant est numérique, on l'utilise pour le tri.
        ///     - Sinon, on le trie en fonction de son titre sans caractères diacritiques.
        /// </summary>
        /// <param name="id">Id de l'élément.</param>
        /// <param name="childWanted">Nature des liens des enfants que l'on souhaite récupérer.</param>
        /// <returns>Tout les fils activés de l'élément, triés.</returns>
        public Guid[] GetOrderedActivatedChildsIds(Guid id, LinkType childWanted)
        {
            // Only children of the requested link type that are enabled are kept; items with equal
            // TitleInInteger values fall back to ordering by TitleWithoutDiacritics.
            return (from k in Entities.Links
                join child in Entities.Items on k.ChildId equals child.Id
                where k.ParentId == id && child.IsDisabled == false && k.Type == childWanted
                orderby child.TitleInInteger, child.TitleWithoutDiacritics
                select k.ChildId).ToArray();
        }

        /// <summary>
        /// Builds a new CustomGroup item, adds it to the context, then links the given items to it
        /// through AddToCustomGroup, whose refresh flag is not used here.
        /// </summary>
        public Item CreateCustomGroup(string name, Guid[] itemsId)
        {
            var first = itemsId.FirstOrDefault();
            // The group's poster is taken from the first listed item, so the caller's order of
            // itemsId decides which poster is shown.
            var firstHash = (from k in Entities.Items where k.Id == first select k.PosterHash).FirstOrDefault();
            // Creation starts at the current time and is only raised later by AddToCustomGroup if
            // a member was created after it.
            var item = new Item
            {
                Modification = DateTime.UtcNow,
                Creation = DateTime.UtcNow,
                Id = Guid.NewGuid(),
                Type = ItemType.CustomGroup,
                PosterHash = firstHash
            };
            SetItemTitle(item, name);
            Entities.Items.Add(item);
            // The group must already be in Entities.Items before linking, so the new links point
            // at a tracked item.
            AddToCustomGroup(item, itemsId);
            return item;
        }

        /// <summary>
        ///     Ajoute des médias dans un groupe.
        /// </summary>
        /// <param name="group">Groupe</param>
        /// <param name="itemsId">Id des médias à ajouter dans le groupe.</param>
        public bool AddToCustomGroup(Item group, params Guid[] itemsId)
        {
            // Returns true only when at least one new link was added and the group was disabled
            // before, meaning the caller should refresh it.
            if (itemsId == null || group == null)
            {
                return false;
            }
            // The current member ids are loaded once into a set, so ids that are already linked
            // are skipped instead of producing duplicate links.
            var childs =
                new HashSet<Guid>(
                    (from k in Entities.Links where k.ParentId == @group.Id && k.Type == LinkType.GroupToItem select k.ChildId)
                        .ToArray());
            var addLink = false;
            foreach (var id in itemsId)
            {
                // When the group's flag is true, each listed item, including those already linked,
                // gets true; a group with false never clears the flag on its items.
                if (group.IsAllowedForChildren)
                {
                    //On ne peut pas simplement faire Entities.Items.Where(...).ToArray.
                    //Je ne sais pas pourquoi mais la requête et la mise à jour ne se font pas.
                    var item = Repository.ItemRepository.GetItem(id);
                    item.IsAllowedForChildren = group.IsAllowedForChildren;
                }

                if (!childs.Contains(id))
                {
                    // Every new link gets Position 0, so members carry no order of their own
                    // within the group.
                    var link = new Link
                    {
                        ParentId = group.Id,
                        ChildId = id,
                        Id = Guid.NewGuid(),
                        Position = 0,
                        Type = LinkType.GroupToItem
                    };
                    Entities.Links.Add(link);
                    addLink = true;
                }
            }
            var refresh = false;
            if (addLink)
            {
                // The group's Creation is raised to the newest Creation among all listed items,
                // not only the newly linked ones; for example, a group created at 10:00 and given
                // a member created at 11:00 ends with Creation 11:00.
                foreach (var itemId in itemsId)
                {
                    var childItem = Entities.Items.FirstOrDefault(k => k.Id == itemId);
                    if (childItem != null && group.Creation < childItem.Creation)
                    {
                        group.Creation = childItem.Creation;
                    }
                }
                if (group.IsDisabled)
                {
                    refresh = true;
                }
                group.Modification = DateTime.UtcNow;
                // Adding any member re-enables the group, and Modification is stamped only in this
                // case.
                group.IsDisabled = false;
            }
            return refresh;
        }

        /// <summary>
        /// Loads the group's GroupToItem links once, then removes the first link found for each
        /// listed id; ids with no link are ignored.
        /// </summary>
        private void RemoveFromCustomGroup(Guid groupeId, Guid[] itemId)
        {
            if (itemId == null)
            {
                return;
            }
            var childs =
                new HashSet<Link>(
                    Entities.Links.Where(k => k.ParentId == groupeId && k.Type == LinkType.GroupToItem).ToArray());
            foreach (var id in itemId)
            {
                var link = childs.FirstOrDefault(k => k.ChildId == id);
                if (link != null)
                {
                    Entities.Links.Remove(link);
                }
            }
        }

        /// <summary>
        /// Returns null and changes nothing when no item has groupId; a null title keeps the
        /// current title, and a null itemsToAdd makes AddToCustomGroup return without linking.
        /// </summary>
        public Item UpdateCustomGroup(Guid groupId, string title, Guid[] itemsToAdd, Guid[] itemsToRemove)
        {
            var item = Entities.Items.Where(k => k.Id == groupId).FirstOrDefault();
            if (item != null)
            {
                if (title != null)
                {
                    SetItemTitle(item, title);
                }
                // Additions run before removals, and the refresh flag from AddToCustomGroup is
                // dropped here.
                AddToCustomGroup(item, itemsToAdd);
                RemoveFromCustomGroup(item.Id, itemsToRemove);
            }
            return item;
        }

        /// <summary>
        ///     Mise à jour de l'état d'un groupe lorsque des fils changent leur état.
        /// </summary>
        /// <param name="groupId">Identifiant d'un groupe.</param>
        public void UpdateGroupEnableState(Guid groupId)
        {
            // on recup le groupe
            var group = Entities.Items.Where(k => k.Id == groupId).FirstOrDefault();
            // Only CustomGroup items are touched; the group becomes disabled exactly when it has
            // no activated GroupToItem children and is re-enabled as soon as it has one.
            if (group != null && group.Type == ItemType.CustomGroup)
            {
                group.IsDisabled = GetActivatedGroupeChildsCount(groupId, LinkType.GroupToItem) == 0;
            }
        }

        public Scraper GetScraperByItemId(Guid itemId)
        {
            // Returns the first scraper entry for the item, or null when it has none.
            return Entities.Scrapers.Where(g => g.ItemId == itemId).FirstOrDefault();
        }

        public Item ItemByScraperId(string scraperId, string scraperName, ItemType type)
        {
            // The scraper name is compared case-insensitively by lowering both sides, and the item
            // must also match the given type; the first match is returned, or null.
            return Entities.Scrapers.Join(Entities.Items, g => g.ItemId, item => item.Id, (g, item) => new {g, item})
                    .Where(g => g.g.ScraperId == scraperId && g.g.ScraperName.ToLower() == scraperName.ToLower() && g.item.Type == type)
                    .Select(g => g.item)
                    .FirstOrDefault();
        }
        /// <summary>
        /// Unlike the overload above, the scraper name is compared as is and any item type is
        /// accepted.
        /// </summary>
        public Item ItemByScraperId(string scraperId, string scraperName)
        {
            return Entities.Scrapers.Join(Entities.Items, g => g.ItemId, item => item.Id, (g, item) => new { g, item })
                    .Where(g => g.g.ScraperId == scraperId && g.g.ScraperName == scraperName)
                    .Select(g => g.item)
                    .FirstOrDefault();
        }

        public DeletedMedia[] GetAllDeletedMedias()
        {
            // Loads the whole DeletedMedias table into memory.
            return
                Entities.DeletedMedias
                    .ToArray();
        }

        /// <summary>
        ///     Supprime un item.
        /// </summary>
        public Guid[] Delete(Guid id, bool addToDeletedMedia = true)
        {
            // Scan errors for the item's video path are cleared before the item is looked up, so
            // this step runs even when no item has that id.
            RemoveItemFromMediaScasError(id);
            var item = Entities.Items.Where(a => a.Id == id).FirstOrDefault();
            if (item == null)
            {
                return new Guid[] {};
            }

            var itemsToRefresh = new List<Guid>();
            // Returns the ids of every item removed by the cascade, the item itself included.
            var deletedChilds = Delete(item).ToList();
            if (addToDeletedMedia)
            {
                // For each deleted item that has a video row, the path's SHA-1 is the DeletedMedia
                // key; a path deleted before reuses its entry and only gets a new DateTime.
                foreach (var path in Entities.Videos.Where(video => deletedChilds.Contains(video.Id)).Select(video => video.Path).ToArray())
                {
                    var pathHash = Sha1Helper.ComputeSHA1FromUnicode(path);
                    var deletedMedia = Entities.DeletedMedias.Find(pathHash) ?? Entities.DeletedMedias.Add(new DeletedMedia { Id = pathHash, Path = path });
                    deletedMedia.DateTime = DateTime.UtcNow;
                }
            }
            // Removed ids come first, then the ids of groups or parents affected by the removal;
            // the two lists are concatenated without removing repeats.
            itemsToRefresh.AddRange(deletedChilds);
            itemsToRefresh.AddRange(GetItemsToUpdateAfterDeleteOperation(item, deletedChilds));
            return itemsToRefresh.ToArray();
        }

        private List<Guid> GetItemsToUpdateAfterDeleteOperation(Item itemDeleted, List<Guid> alreadyDeletedItems)
        {
            var affectedItems = new List<Guid>();
            // For a deleted custom group, its activated members are reported so callers can
            // refresh them.
            if (itemDeleted.Type == ItemType.CustomGroup)
            {
                affectedItems.AddRange(GetUnorderedActivatedChildsIds(itemDeleted.Id, LinkType.GroupToItem));
            }
            else
            {
                Guid[] toUpdate = new Guid[] {};
                if (itemDeleted.Type == ItemType.TVShowSeason)
                {
                    // A deleted season reports its show, found through the TVShowToSeason link.
                    toUpdate = new Guid[] {LinkRepository.GetParentId(itemDeleted.Id, LinkType.TVShowToSeason)};
                }
                else if (itemDeleted.Type == ItemType.Media || itemDeleted.Type == ItemType.Clip ||
                         itemDeleted.Type == ItemType.Channel)
                {
                    // Media, clips and channels report every parent they are linked under; other
                    // item types report nothing.
                    toUpdate = LinkRepository.GetListParentId(itemDeleted.Id);
                }
                //Now we need to check parent to mark group disable if all child are diseable.
                foreach (var parendId in toUpdate)
                {
                    var parent = ItemRepository.GetItem(parendId);
                    if (parent != null)
                    {
                        // Each parent is passed to UpdateGroupState along with the ids already
                        // deleted, and the ids it returns are added to the affected list.
                        affectedItems.AddRange(UpdateGroupState(parent, ref alreadyDeletedItems));
                    }
                }
            }
            return affectedItems;
        }

        private void RemoveItemFromMediaScasError(Guid id)
        {
            // The path comes from the Videos row with the same id; it is null when the item has no
            // video, and that value is passed on as is.
            var path = (from a in Entities.Items
                join b in Entities.Videos on a.Id equals b.Id
                where a.Id == id
                select b.Path).FirstOrDefault();
            MediaScasErrorRepository.DeleteMediaScasErrorByPath(path);
        }

        /// <summary>
        /// Removes the item and everything it owns, and returns the set of removed ids.
        /// </summary>
        private HashSet<Guid> Delete(Item item)
        {
            var itemsDeleted = new HashSet<Guid>();
            if (item == null)
            {
                return null;
            }
            var itemsToRemove = new List<Item> {item};

            var type = item.Type;
            switch (type)
            {
                case ItemType.Channel:
                case ItemType.Media:
                case ItemType.Clip:
                    // Media, clips and channels take with them every item whose video has the same
                    // hash, so duplicates of one file are deleted together.
                    var hash = VideoRepository.GetHashFromItem(item.Id);
                    var itemsWithSameHash = GetItemByHash(hash);
                    itemsToRemove.AddRange(itemsWithSameHash.ToList());
                    break;
                case ItemType.TVShowSeason:
                    // A season deletes its episodes and a show deletes its seasons; each child
                    // goes back through this method, so deleting a show also deletes the episodes
                    // of each season.
                    itemsDeleted.UnionWith(DeleteChild(item.Id, LinkType.SeasonToEpisode));
                    break;
                case ItemType.TVShow:
                    itemsDeleted.UnionWith(DeleteChild(item.Id, LinkType.TVShowToSeason));
                    break;
            }

            foreach (var itemToRemove in itemsToRemove)
            {
                // The HashSet keeps each id once even if an item appears in more than one list.
                Entities.Items.Remove(itemToRemove);
                itemsDeleted.Add(itemToRemove.Id);
            }
            return itemsDeleted;
        }

        private HashSet<Guid> DeleteChild(Guid id, LinkType childToDelete)
        {
            var itemsDeleted = new HashSet<Guid>();
            // The join drops links whose child item no longer exists, so only children that are
            // real items are recursed into.
            var itemsToRemove = (from k in Entities.Links
                join item in Entities.Items on k.ChildId equals item.Id
                where (k.ParentId == id) && (k.Type == childToDelete)
                select item).ToArray();

            for (var i = 0; i < itemsToRemove.Length; i++)
            {
                if (itemsToRemove[i] != null)
                {
                    itemsDeleted.UnionWith(Delete(itemsToRemove[i]));
                }
            }
            return itemsDeleted;
        }

        /// <summary>
        /// Runs the callback on each activated group parent of the item; nothing happens if there
        /// are no parents or no callback.
        /// </summary>
        private void UpdateActivatedParents(Guid uniqueId, Action<Item> forEachParent)
        {
            var parents = GetActivatedGroupeUnorderedParents(uniqueId);
            if (parents == null)
            {
                return;
            }
            if (forEachParent == null)
            {
                return;
            }
            foreach (var parent in parents)
            {
                forEachParent.Invoke(parent);
            }
        }

        public List<ResultSearchDb> SearchAlbum(string searchName)
        {
            // Matches any enabled item whose title contains the text, whatever its type, and
            // leaves Video null in each result.
            var items =
                Entities.Items.Where(a => a.Title.Contains(searchName) && a.IsDisabled == false).ToArray();

            var queryResult = new List<ResultSearchDb>();
            foreach (var item in items)
            {
                var res = new ResultSearchDb();
                res.Item = item;
                res.Video = null;
                queryResult.Add(res);
            }
            return queryResult;
        }

        public List<ResultSearchDb> SearchPlaylist(string searchName)
        {
            // Same as SearchAlbum but limited to enabled playlists.
            var items =
                Entities.Items.Where(a => a.Title.Contains(searchName) && a.Type == ItemType.Playlist && a.IsDisabled == false).ToArray();

            var queryResult = new List<ResultSearchDb>();
            foreach (var item in items)
            {
                var res = new ResultSearchDb();
                res.Item = item;
                res.Video = null;
                queryResult.Add(res);
            }
            return queryResult;
        }

        public List<ResultSearchDb> SearchActors(string searchParam, bool isAllowedForChildren)
        {
            // Searches the Actors column of SearchPeople with a MATCH query, wrapping the term in
            // asterisks and passing it as a parameter rather than building it into the SQL text.
            var peopleResults =
                Entities.Database.SqlQuery<SearchPeople>(
                    "SELECT SearchPeople.Id FROM SearchPeople WHERE SearchPeople.Actors MATCH @searchName",
                    new SQLiteParameter("searchName", "*" + searchParam + "*"));
            // The matched people ids and the children flag are passed to ReturnResultSearchDb,
            // which builds the result list.
            return ReturnResultSearchDb(peopleResults != null ? peopleResults.ToList() : null, isAllowedForChildren);
        }

        public List<ResultSearchDb> SearchDirectors(string searchParam, bool isAllowedForChildren)
        {
            // Same query as SearchActors but on the Directors column.
            var peopleResults =
                Entities.Database.SqlQuery<SearchPeople>(
                    "SELECT SearchPeople.Id FROM SearchPeople WHERE SearchPeople.Directors MATCH @searchName",
                    new SQLiteParameter("searchName", "*" + searchParam + "*"));
            return ReturnResultSearchDb(peopleResults != null ? peopleResults.ToList() : null, isAllowedForChildren);
        }
    }
}
