/*
 * Looks up items through their link and video tables and spreads watched state through the
 * hierarchy of TV shows, seasons, episodes and custom groups. When a seen state is set on an item,
 * it is first pushed down recursively to its enabled children found by GetActivatedGroupChilds. It
 * is then written on the item, with LastSeen stamped in UTC. When the hierarchy flag is set, each
 * parent handed back by UpdateActivatedParents is recomputed from its children. That recomputation
 * counts seen and unseen children, skips ids held in a shared ignored list, and disables a group
 * left with nothing to count. The state-setting methods return the ids whose state changed, so
 * callers can refresh them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Repositories
{
    public partial class ItemRepository : RepositoryBase
    {
        /// <summary>
        /// Parents are found through links of any type whose child is the given id. Disabled
        /// parents are dropped and the result has no order. Returns null, not an empty array, when
        /// Entities is missing.
        /// </summary>
        public Item[] GetActivatedGroupeUnorderedParents(Guid groupeId)
        {
            if (this.Entities == null)
            {
                return null;
            }
            return (from link in this.Entities.Links
            join item in this.Entities.Items on link.ParentId equals item.Id
            where link.ChildId == groupeId && item.IsDisabled == false
            select item).ToArray();
        }

        /// <summary>
        /// Matches videos on an exact path and returns the items that share the video's Id; a path
        /// with no match gives an empty array.
        /// </summary>
        public Item[] GetItemByPath(string path)
        {
             return (from video in this.Entities.Videos
                where video.Path == path
                join item in this.Entities.Items on video.Id equals item.Id
                select item).ToArray();
        }

        public Item[] GetItemByHash(string hash)
        {
            // Null, empty and the one rejected constant hash return an empty array without
            // querying, so they never match videos stored with that value.
            if (string.IsNullOrEmpty(hash) || hash == "0000000000000000")
            {
                return new Item[0];
            }
            return (from video in this.Entities.Videos
                where video.Hash == hash
                join item in this.Entities.Items on video.Id equals item.Id
                select item).ToArray();
        }

        /// <summary>
        /// Applies the action only to the item with the given id, not to its children. Nothing
        /// happens when the action is null or the id is not found.
        /// </summary>
        private void UpdateMeAndActivatedChilds(Guid uniqueId, Action<Item> action)
        {
            if (action == null)
            {
                return;
            }
            Item me = this.Entities.Items.SingleOrDefault(k => k.Id == uniqueId);
            if (me == null)
            {
                return;
            }
            action(me);
            
        }

        /// <summary>
        /// Applies the action to the item first, then to each id from GetUnorderedChilds that still
        /// resolves to an item; ids with no item are skipped. Returns silently when the action is
        /// null or the item is missing, and then no children are visited.
        /// </summary>
        private void UpdateMeAndChilds(Guid uniqueId, Action<Item> action)
        {
            if (action == null)
            {
                return;
            }
            Item me = this.Entities.Items.SingleOrDefault(k => k.Id == uniqueId);
            if (me == null)
            {
                return;
            }
            action(me);
            foreach (Guid childId in GetUnorderedChilds(uniqueId))
            {
                Item child = this.Entities.Items.SingleOrDefault(k => k.Id == childId);
                if (child != null)
                {
                    action(child);
                }
            }
        }

        /// <summary>
        /// Works like the lookup above but reports whether the action ran: false for a null action
        /// or an unknown id.
        /// </summary>
        private bool UpdateMe(Guid uniqueId, Action<Item> action)
        {
            if (action == null)
            {
                return false;
            }
            Item me = this.Entities.Items.SingleOrDefault(k => k.Id == uniqueId);
            if (me == null)
            {
                return false;
            }
            action(me);
            return true;
        }

        /// <summary>
        /// Returns the unseen, enabled episodes of the same season up to and including this one,
        /// then the ids of earlier seasons of the same show. Example: for an episode at position 3
        /// in a season at position 2, the unseen episodes at positions 1 to 3 come first, then the
        /// season at position 1. An id with no season link gives an empty array.
        /// </summary>
        public Guid[] GetPreviousEpisode(Guid id)
        {
            var idList = new List<Guid>();
            Link seasonToEpisode = this.Entities.Links
                .Where(link => link.Type == LinkType.SeasonToEpisode && link.ChildId == id).FirstOrDefault();
            if (seasonToEpisode == null)
            {
                return idList.ToArray();
            }

            // The "<=" keeps the episode itself in the list when it is not Seen; Seen and disabled
            // episodes are dropped.
            idList.AddRange(this.Entities.Links
                .Where(link => link.ParentId == seasonToEpisode.ParentId
                               && link.Position <= seasonToEpisode.Position && link.Type == LinkType.SeasonToEpisode)
                .Join(Entities.Items, link => link.ChildId, item => item.Id, (link, item) => new { link, item })
                .Where(t => t.item.IsDisabled == false && t.item.SeenState != SeenState.Seen)
                .Select(t => t.item.Id));

            Link tvShowToSeason = this.Entities.Links
                .Where(link => link.Type == LinkType.TVShowToSeason && link.ChildId == seasonToEpisode.ParentId).FirstOrDefault();

            // Earlier seasons are added as season ids, with no check on whether they are disabled
            // or seen.
            idList.AddRange(this.Entities.Links.Where(link =>
                link.ParentId == tvShowToSeason.ParentId && link.Position < tvShowToSeason.Position &&
                link.Type == LinkType.TVShowToSeason).Select(link=>link.ChildId));

            return idList.ToArray();
        }

        /// <summary>
        /// Returns the enabled children linked by the given link type, ordered by link position,
        /// with custom-group members as the default. Always returns an array, possibly empty.
        /// </summary>
        public Item[] GetActivatedGroupChilds(Guid id, LinkType childWanted = LinkType.GroupToItem)
        {
            return (from link in this.Entities.Links
                join c in this.Entities.Items on link.ChildId equals c.Id
                where link.ParentId == id && c.IsDisabled == false && link.Type == childWanted
                    orderby link.Position
                select c).ToArray();
        }

        /// <summary>
        /// Picks the season whose TVShowToSeason link has exactly the given position;
        /// FirstOrDefault gives null when no season sits there.
        /// </summary>
        public Item GetSeasonFromTvShow(Guid id, short seasonPosition)
        {
            var items = (from link in this.Entities.Links
                         join c in this.Entities.Items on link.ChildId equals c.Id
                         where link.ParentId == id && link.Position == seasonPosition && link.Type == LinkType.TVShowToSeason
                         select c);
            if (items == null)
            {
                return null;
            }
            return items.FirstOrDefault();
        }

        

        /// <summary>
        /// This methode get all the item parrents and childs and update there status
        /// </summary>
        public Guid[] RefreshGroupSeenState(Guid uniqueId)
        {
            // Re-applies the item's current state with the hierarchy update, which pushes that
            // state down to its children and recomputes its parents. Returns null when the id is
            // unknown.
            Item me = this.Entities.Items.SingleOrDefault(k => k.Id == uniqueId);
            if (me == null)
            {
                return null;
            }
            return SetGroupSeenState(me, me.SeenState, true);
        }

        public Guid[] SetGroupSeenState(Guid uniqueId, SeenState seenState, bool updateHierarchie)
        {
            Item me = this.Entities.Items.SingleOrDefault(k => k.Id == uniqueId);
            if (me == null)
            {
                return null;
            }
            return SetGroupSeenState(me, seenState, updateHierarchie);
        }


        /// <summary>
        /// Children are updated before the item itself, each through the public overload. With
        /// updateHierarchie set, each child therefore also recomputes its own parents, so the same
        /// id can appear more than once in the result.
        /// </summary>
        private Guid[] SetGroupSeenState(Item me, SeenState seenState, bool updateHierarchie)
        {
            var idToRefresh = new List<Guid>();
            // The action records an id only when its state actually changes, but it stamps
            // LastSeen with the current UTC time on every item it touches.
            Action<Item> action = k =>
                                      {
                                          if (k.SeenState != seenState)
                                          {
                                              idToRefresh.Add(k.Id);
                                              k.SeenState = seenState;                                              
                                          }
                                          k.LastSeen = DateTime.UtcNow;

                                      };

            bool shouldContinue = true;
            LinkType myChildType;
            // Only shows, seasons and custom groups have children to descend into. Any other type
            // sets shouldContinue to false, so the link type assigned in the default case is not
            // used.
            switch (me.Type)
            {
                case ItemType.TVShowSeason:
                    myChildType = LinkType.SeasonToEpisode;break;
                case ItemType.TVShow:
                    myChildType = LinkType.TVShowToSeason;break;
                case ItemType.CustomGroup:
                    myChildType = LinkType.GroupToItem; break;
                default:
                    myChildType = LinkType.SeasonToEpisode;
                    shouldContinue = false; break;

            }
            if (shouldContinue)
            {
                Item [] childs = GetActivatedGroupChilds(me.Id, myChildType);
                if(childs != null)
                foreach (Item item in childs)
                {
                    Guid[] childIdToUpdate = SetGroupSeenState(item.Id, seenState, updateHierarchie);
                    if (childIdToUpdate != null)
                    {
                        idToRefresh.AddRange(childIdToUpdate);
                    }
                }
            }

            // Without the hierarchy update only this item changes; with it, the item is updated
            // and then its parents are recomputed.
            if (!updateHierarchie)
            {
                UpdateMe(me.Id, action);
            }
            else
            {
                UpdateMeAndActivatedChilds(me.Id, action);
                // One ignored list is shared by all parent recomputations in this call, so a group
                // disabled during this walk is not counted by a later group that lists it as a
                // child.
                var itemIgnored = new List<Guid>();
                UpdateActivatedParents(me.Id, k => idToRefresh.AddRange(UpdateGroupState(k, ref itemIgnored)));
            }

            return idToRefresh.ToArray();
        }


        /// <summary>
        /// This methode update the state of a group with the input it rerturn the Id of the input and other Itemuals that had they state changed
        /// </summary>
        public List<Guid> UpdateGroupState(Item group, ref List<Guid> itemIgnored)
        {
            // Only group types are valid. Any other item type throws InvalidOperationException, so
            // callers must pass shows, seasons or custom groups.
            LinkType childToSearch;
            switch (group.Type)
            {
                case ItemType.TVShowSeason:
                    childToSearch = LinkType.SeasonToEpisode;
                    break;
                case ItemType.TVShow:
                    childToSearch = LinkType.TVShowToSeason;
                    break;
                case ItemType.CustomGroup:
                    childToSearch = LinkType.GroupToItem;
                    break;
                default:
                    throw new InvalidOperationException("Type non valide");
            }
            Item[] children = GetActivatedGroupChilds(group.Id, childToSearch);

            return UpdateGroupState(group, ref itemIgnored, children);
        }


        public List<Guid> UpdateGroupState(Item group, ref List<Guid> itemIgnored, Item[] children)
        {
            var idToRefresh = new List<Guid>();
            // Unseen and Stateless both count as unseen. Any other state, such as Ongoing, counts
            // toward neither total, so it keeps the group from being fully Seen or fully Unseen.
            int seen = 0, unseen = 0;
            int numberChildInGroup = children.Count();
            
            foreach (Item child in children)
            {
                // Ignored children are taken off the total instead of counted. Example: three
                // children, one ignored and two Seen, give a total of 2 and seen 2, so the group
                // becomes Seen.
                if (itemIgnored.Contains(child.Id))
                {
                    numberChildInGroup--;
                    continue;
                }
                switch (child.SeenState)
                {
                    case SeenState.Seen: seen++; continue;
                    case SeenState.Unseen:
                    case SeenState.Stateless:
                        unseen++; continue;
                }
            }
            idToRefresh.AddRange(ManageGroupStateForUpdate(group, ref itemIgnored, seen, unseen, numberChildInGroup));
            return idToRefresh;
        }

        private List<Guid> ManageGroupStateForUpdate(Item group, ref List<Guid> itemIgnored, int seen, int unseen, int numberChildInGroup)
        {
            var idToRefresh = new List<Guid>();
            // A group whose children are all ignored or disabled is disabled itself and added to
            // the ignored list, so its own parent skips it in turn. Its SeenState is left
            // unchanged and its id is returned for refresh.
            if (numberChildInGroup == 0)// NOTE C'est ici que l'on supprime les element/group qui ont aucun childs
            {
                this.Repository.MediaRepository.DisableMedia(new Guid[] { group.Id });
                itemIgnored.Add(group.Id);
                idToRefresh.Add(group.Id);
                return idToRefresh;
            }
            SeenState result;
            // Example: three counted children with one Seen and two Unseen match neither total, so
            // the result is Ongoing.
            if (seen == numberChildInGroup)
            {
                result = SeenState.Seen;
            }
            else if (unseen == numberChildInGroup)
            {
                result = SeenState.Unseen;
            }
            else
            {
                result = SeenState.Ongoing;
            }
            // The group's id is returned only if its state actually changed.
            if (group.SeenState != result)
            {
                idToRefresh.Add(group.Id);
                group.SeenState = result;
            }
            return idToRefresh;
        }
       
    }
}
