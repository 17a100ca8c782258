/*
 * Search and list queries over the shared item store. Each title search passes the user's term
 * through ToLowerInvariantAndWithoutDiacritics and matches it as a substring of
 * TitleWithoutDiacritics. Videos are joined to items on a shared Id, and disabled items are
 * dropped in the database query. The children-only filter runs in memory on the materialized
 * array. The list methods build group pickers, counts, a flat title listing and an alphabet index
 * of first letters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvetec.DataAccessLayer.DataAccessObjects;
using Renvetec.Models;
using Renvetec.Models.Common;
using Renvetec.Api.Common;
using ItemType = Renvetec.Models.Common.ItemType;

namespace Renvetec.DataAccessLayer.Repositories
{
    public partial class ItemRepository : RepositoryBase
    {
        /// <summary>
        /// Maps search hits to their video and item rows. A null source yields null rather than an
        /// empty list.
        /// </summary>
        public List<ResultSearchDb> ReturnResultSearchDb(List<SearchPeople> source, bool isAllowedForChildren)
        {
            if (source == null)
            {
                return null;
            }

            var result = new List<ResultSearchDb>();
            // The outer sequence is the in-memory list of ids, so results follow the source order.
            // An id listed twice appears twice.
            var resultContainer = source
                .Select(s => s.Id)
                .Join(Entities.Videos, itemId => itemId, video => video.Id, (itemId, video) => new { itemId, video })
                .Join(Entities.Items, a => a.video.Id, item => item.Id, (a, item) => new { a, item })
                .Where(a => a.item.IsDisabled == false)
                .Select(a => new { a.a.video, a.item })
                .ToArray();

            // When the flag is false nothing is filtered, so adult-only items stay in the result.
            if (isAllowedForChildren)
            {
                resultContainer = resultContainer.Where(i => i.item.IsAllowedForChildren).ToArray();
            }

            foreach (var i in resultContainer)
            {
                var item = new ResultSearchDb();
                item.Item = i.item;
                item.Video = i.video;

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Searches only TV show items. The shows have no video row joined, so Video is never
        /// assigned here.
        /// </summary>
        public List<ResultSearchDb> SearchTvShowTitle(string searchName, bool isAllowedForChildren)
        {
            var toLowerSearchName = ToLowerInvariantAndWithoutDiacritics(searchName);
            var resultContainer = Entities
                .Items.Where(item => item.TitleWithoutDiacritics.Contains(toLowerSearchName) && item.Type == ItemType.TVShow && item.IsDisabled == false)
                .Select(item => new { item })
                .ToArray();

            if (isAllowedForChildren)
            {
                resultContainer = resultContainer.Where(i => i.item.IsAllowedForChildren).ToArray();
            }

            var result = new List<ResultSearchDb>();
            foreach (var i in resultContainer)
            {
                var item = new ResultSearchDb();
                item.Item = i.item;

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// The inner join keeps only episodes that have a video row with the same Id.
        /// </summary>
        public List<ResultSearchDb> SearchTvShowEpisodeTitle(string searchName, bool isAllowedForChildren)
        {
            var toLowerSearchName = ToLowerInvariantAndWithoutDiacritics(searchName);
            var resultContainer = Entities.Items
                .Join(Entities.Videos, item => item.Id, video => video.Id, (item, video) => new { item, video })
                .Where(h => h.item.TitleWithoutDiacritics.Contains(toLowerSearchName)
                    && h.item.Type == ItemType.TVShowEpisode && h.item.IsDisabled == false)
                .Select(h => new { video = h.video, item = h.item })
                .ToArray();

            if (isAllowedForChildren)
            {
                resultContainer = resultContainer.Where(i => i.item.IsAllowedForChildren).ToArray();
            }

            var result = new List<ResultSearchDb>();
            foreach (var i in resultContainer)
            {
                var item = new ResultSearchDb();
                item.Item = i.item;
                item.Video = i.video;

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Both Movie and MovieEpisode types count as movies here.
        /// </summary>
        public List<ResultSearchDb> SearchMovieTitle(string searchName, bool isAllowedForChildren)
        {
            var toLowerSearchName = ToLowerInvariantAndWithoutDiacritics(searchName);
            var resultContainer = Entities.Items
                .Join(Entities.Videos, item => item.Id, video => video.Id, (item, video) => new { item, video })
                .Where(h => h.item.TitleWithoutDiacritics.Contains(toLowerSearchName)
                    && (h.item.Type == ItemType.Movie || h.item.Type == ItemType.MovieEpisode) && h.item.IsDisabled == false)
                .Select(h => new { video = h.video, item = h.item })
                .ToArray();

            if (isAllowedForChildren)
            {
                resultContainer = resultContainer.Where(i => i.item.IsAllowedForChildren).ToArray();
            }

            var result = new List<ResultSearchDb>();
            foreach (var i in resultContainer)
            {
                var item = new ResultSearchDb();
                item.Item = i.item;
                item.Video = i.video;

                result.Add(item);
            }

            return result;
        }
        
        /// <summary>
        /// Disabled groups are included here. GetAllActivatedGroups is the variant that drops them.
        /// Both lists are ordered by Title.
        /// </summary>
        public Group[] GetAllGroups()
        {
            var result = Entities.Items.Where(a => a.Type == ItemType.CustomGroup).OrderBy(a => a.Title).Select(a => new Group
            {
                Id = a.Id,
                Title = a.Title
            }).ToArray();

            return result;
        }

        public Group[] GetAllActivatedGroups()
        {
            var result = Entities.Items.Where(a => a.Type == ItemType.CustomGroup && a.IsDisabled == false).OrderBy(a => a.Title).Select(a => new Group
            {
                Id = a.Id,
                Title = a.Title
            }).ToArray();

            return result;
        }

        /// <summary>
        /// Counts every item of the given type, disabled ones included.
        /// </summary>
        public int CountItems(ItemType itemType)
        {
            return Entities.Items.Where(a => a.Type == itemType).Select(a => a.Title).Count();
        }

        /// <summary>
        /// The returned array holds enabled movie titles, then a dashed separator line, then
        /// enabled episode entries.
        /// </summary>
        public string[] GetAllItemsTitle()
        {
            var movies = Entities.Items.Where(a => (a.Type == ItemType.Movie || a.Type == ItemType.MovieEpisode) 
                && !a.IsDisabled).ToArray();

            var episodes = Entities.Items.Where(a => a.Type == ItemType.TVShowEpisode && !a.IsDisabled)
                .ToArray();
            var titles = new List<string>();
            foreach (var movie in movies)
            {
                var title = movie.Title;
                titles.Add(title);

            }
            titles.Add("----------------------------------------");
            foreach (var episode in episodes)
            {
                // GetTitleTvShowfromEpisode is called once per episode. For a show titled "Alpha",
                // an episode at position 3 named "Pilot" becomes "Alpha (3) : Pilot".
                var title = GetTitleTvShowfromEpisode(episode.Id) + " (" + episode.Position + ") : " + episode.Title;
                titles.Add(title);

            }
            return titles.ToArray();

        }

        /// <summary>
        /// The parameter is only passed on to GetListOfObjectNamesForAllModule. A null or empty
        /// list from that call is returned unchanged.
        /// </summary>
        public List<string> GetFirstLettersAllItems(bool IsParentalControlActive)
        {
            var itemTitle = GetListOfObjectNamesForAllModule(IsParentalControlActive);
            if (itemTitle != null && itemTitle.Any())
            {
                // The "~" characters are stripped first, so a leading one does not become an index
                // letter. For example, "~apple" is indexed under A.
                itemTitle = itemTitle.Select(i => i.Replace("~", "")).ToList();
                itemTitle = itemTitle.Where(IsNotTitleCjkIdeographLanguage).ToList();
                // ToUpper uses the current culture. Distinct then collapses repeats: "apple",
                // "avocado", "Banana" and "42 Days" give A, A, B and 4, which become A, B and 4.
                itemTitle = itemTitle.Select(s => s.Substring(0,1).ToUpper()).Distinct().ToList();
                // Letters starting with a digit are removed, so the example above ends as A and B
                // after sorting.
                itemTitle = itemTitle.Where(s => !Char.IsDigit(s.FirstOrDefault())).ToList();
                itemTitle.Sort();
            }
            return itemTitle;
        }
    }
}
