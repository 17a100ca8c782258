/*
 * Changes the state of media items and reads their episode position. DisableMedia flags items as
 * disabled and reports some of them. Relocate points a video at a new path and hash, clears a
 * matching scan-error record, then re-enables the item and its direct parents through
 * ItemRepository and LinkRepository. GetEpisodePosition follows the season and show links to get
 * the positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Repositories
{
    public class MediaRepository : RepositoryBase
    {
        internal MediaRepository(Repository repository) : base(repository)
        {
        }

        /// <summary>
        /// Every id that is found is disabled, and unknown ids are skipped. Only Movie, Special,
        /// TVShowEpisode and Collection ids are returned, each once even if repeated in the input.
        /// Other types, such as a season, are disabled but not reported.
        /// </summary>
        public Guid[] DisableMedia(Guid[] toDisable)
        {
            List<Guid> result = new List<Guid>();
            for (int i = 0; i < toDisable.Length; i++)
            {
                Guid id = toDisable[i];
                Item item = Entities.Items.Where(k => k.Id == id).SingleOrDefault();

                if (item != null)
                {
                    item.IsDisabled = true;

                    if (item.Type == ItemType.Movie || item.Type == ItemType.Special || item.Type == ItemType.TVShowEpisode)
                    {
                        if (!result.Contains(item.Id))
                        {
                            result.Add(item.Id);
                        }
                    }

                    if (item.Type == ItemType.Movie || item.Type == ItemType.Collection)
                    {
                        if (!result.Contains(item.Id))
                        {
                            result.Add(item.Id);
                        }
                    }

                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Returns false with nothing changed when either the Item or the Video with this id is
        /// missing. Normalize() applies Unicode form C, so equivalent spellings of a path compare
        /// equal.
        /// </summary>
        public bool Relocate(Guid id, string databasePath, string hash)
        {
            if (databasePath != null)
            {
                databasePath = databasePath.Normalize();
            }
            Item item = Entities.Items.Find(id);
            if (item == null)
            {
                return false;
            }

            Video video = Entities.Videos.Find(id);
            if (video == null)
            {
                return false;
            }
            // Must run before video.Path is overwritten, because the error record is matched on
            // the old path.
            MediaScasError mediaScasError = Entities.MediaScasError.Where(a => a.Path == video.Path).FirstOrDefault();
            if (mediaScasError != null)
            {
                Entities.MediaScasError.Remove(mediaScasError);
            }

            video.Path = databasePath;
            video.Hash = hash;
            item.Modification = DateTime.UtcNow;
            EnableMeAndParents(id);
            return true;
        }

        /// <summary>
        /// Re-enables only direct parents, reached through links of any type. For an episode, the
        /// season is re-enabled but the TV show above it is not.
        /// </summary>
        void EnableMeAndParents(Guid id)
        {
            Item item = this.ItemRepository.GetItem(id);
            if (item == null)
            {
                return;
            }

            item.IsDisabled = false;
            var parentsId = this.LinkRepository.GetListParentId(item.Id);
            foreach (var parentId in parentsId)
            {
                var itParent = this.ItemRepository.GetItem(parentId);
                if (itParent != null)
                {
                    itParent.IsDisabled = false;
                }
            }
        }

        /// <summary>
        /// The out values are reset first, so a false return always leaves 0, 0 and null.
        /// SingleOrDefault throws if an episode has two season links or a season has two show
        /// links.
        /// </summary>
        public bool GetEpisodePosition(Guid id, out int season, out int episode, out Guid? tvshowId)
        {
            season = 0;
            episode = 0;
            tvshowId = null;

            Link season2EpisodeLink = Entities.Links.Where(k => k.ChildId == id && k.Type == LinkType.SeasonToEpisode).SingleOrDefault();
            if (season2EpisodeLink == null)
            {
                return false;
            }

            Link tvshow2SeasonLink = Entities.Links.Where(k => k.ChildId == season2EpisodeLink.ParentId && k.Type == LinkType.TVShowToSeason).SingleOrDefault();
            if (tvshow2SeasonLink == null)
            {
                return false;
            }

            season = tvshow2SeasonLink.Position;
            episode = season2EpisodeLink.Position;
            tvshowId = tvshow2SeasonLink.ParentId;

            return true;
        }
    }
}
