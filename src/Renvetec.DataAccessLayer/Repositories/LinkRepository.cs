/*
 * Answers questions about the parent–child links between items, each link carrying a type such as
 * season-to-episode or album-to-media. Queries take a child id, or a set of them, and return
 * parent ids, whole links, or a yes/no about an episode's ancestors. Parent ids come back either
 * as an unordered set or as a child-to-parent map. GetOneOfDuplicateLink reports links that repeat
 * the same parent, child and type. GetItemOrReplaceByParent swaps media ids for their album or
 * special-item parents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Repositories
{
    public class LinkRepository : RepositoryBase
    {
        public LinkRepository(Repository repository) : base(repository)
        {
        }

        /// <summary>
        /// Only adds newItem to Entities.Links and returns the same instance, so the caller keeps
        /// the object it passed in.
        /// </summary>
        public Link CreateLink(Link newItem)
        {
            Entities.Links.Add(newItem);

            return newItem;
        }


        /// <summary>
        /// Returns Guid.Empty when no link of the wanted types exists, including when typeWanted is
        /// empty. If several links match, which parent is returned is not fixed.
        /// </summary>
        public Guid GetParentId(Guid id, params LinkType[] typeWanted)
        {
            return Entities.Links.Where(a => a.ChildId == id && typeWanted.Contains(a.Type)).Select(a => a.ParentId).FirstOrDefault();
        }

        /// <summary>
        /// Children with no matching link are absent from the result. When a child has several
        /// matching parents, only the first one enumerated is kept, because later ones are skipped
        /// by ContainsKey instead of making Add throw.
        /// </summary>
        public Dictionary<Guid, Guid> GetParentsIdsLinkedWithChildren(IEnumerable<Guid> ids, params LinkType[] typeWanted)
        {
            var parentIds =
                from id in ids
                join l in Entities.Links on id equals l.ChildId
                where typeWanted.Contains(l.Type)
                select new { Id = id, ParentId = l.ParentId };
            var dicoParentIds = new Dictionary<Guid, Guid>();
            foreach (var childAndParent in parentIds)
            {
                if (!dicoParentIds.ContainsKey(childAndParent.Id))
                {
                    dicoParentIds.Add(childAndParent.Id, childAndParent.ParentId);
                }
            }
            return dicoParentIds;
        }

        /// <summary>
        /// The query is returned unexecuted and yields one parent id per matching link, so a parent
        /// can appear more than once.
        /// </summary>
        public IQueryable<Guid> GetParentsIds(IEnumerable<Guid> ids, params LinkType[] typeWanted)
        {
            var parentIds =
                from l in Entities.Links
                join id in ids on l.ChildId equals id
                where typeWanted.Any(t => t == l.Type)
                select l.ParentId;
            return parentIds;   
        }

        /// <summary>
        /// Considers links of every type, so an item with several kinds of parent gets all of them.
        /// </summary>
        public Guid[] GetListParentId(Guid id)
        {
            return Entities.Links.Where(a => a.ChildId == id).Select(a => a.ParentId).ToArray();
        }

        public Link GetLinkByChild(Guid childId, LinkType typeWanted)
        {
            // SingleOrDefault throws if the child has more than one link of this type, and returns
            // null if it has none.
            return Entities.Links.SingleOrDefault(gg => gg.ChildId == childId && gg.Type == typeWanted);
        }

        public Link[] GetLinksByParent(Guid parentdId, params LinkType[] typeWanted)
        {
            return Entities.Links.Where(gg => gg.ParentId == parentdId && typeWanted.Contains(gg.Type)).ToArray();
        }

        /// <summary>
        /// True only when the episode's season exists and is enabled and that season's TV show
        /// exists and is enabled. A missing season leaves seasonId as Guid.Empty, so the second
        /// lookup is still run but the result is false.
        /// </summary>
        public bool AreParentOfEpisodeEnabled(Guid childId)
        {
            Item season = (from l in Entities.Links
                           from p in Entities.Items
                           where l.ChildId == childId && l.Type == LinkType.SeasonToEpisode
                           where l.ParentId == p.Id
                           select p).FirstOrDefault();

            Guid seasonId = season != null ? season.Id : Guid.Empty;

            Item tvshow = (from l in Entities.Links
                           from p in Entities.Items
                           where l.ChildId == seasonId && l.Type == LinkType.TVShowToSeason
                           where l.ParentId == p.Id
                           select p).FirstOrDefault();

            return season != null && !season.IsDisabled && tvshow != null && !tvshow.IsDisabled;
        }

        /// <summary>
        /// For each parent/child/type triple stored more than once, returns one of its links. For
        /// example, three identical links give a single entry, which a caller can use to delete
        /// extras.
        /// </summary>
        public Link[] GetOneOfDuplicateLink()
        {
            var duplicateLink = Entities.Links
                .GroupBy(
                    l => new { l.ParentId, l.ChildId, l.Type })
                    .Where(grp => grp.Count() > 1)
                    .Select(grp => grp.Key);

            var res = new List<Link>();
            foreach (var oneDup in duplicateLink)
            {
                Link dupLink = Entities.Links.FirstOrDefault(links => (links.ParentId == oneDup.ParentId) &&
                    (links.ChildId == oneDup.ChildId) && (links.Type == oneDup.Type));
                res.Add(dupLink);
            }
            return res.ToArray();
        }

        /// <summary>
        /// Each id linked to an album or special item is replaced by all of those parents; other
        /// ids pass through unchanged. For example, [m1, m2] with m1 under album A gives [A, m2].
        /// Two media under the same album both yield A, so duplicates can occur.
        /// </summary>
        public IEnumerable<Guid> GetItemOrReplaceByParent(IEnumerable<Guid> itemIds)
        {
            var res = new List<Guid>();
            foreach (var id in itemIds)
            {
                IEnumerable<Guid> parentIds = Entities.Links.Where(i => i.ChildId == id)
                                             .Where(link => link.Type == LinkType.Album2Media || link.Type == LinkType.SpecialItem2Media)
                                             .Select(link => link.ParentId);

                if (parentIds != null && parentIds.Count() > 0)
                {
                    res.AddRange(parentIds);
                }
                else
                {
                    res.Add(id);
                }
            }
            return res;
        }
    }
}
