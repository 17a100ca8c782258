/*
 * Runs one kind of library search against the item repository and turns the rows into ranked
 * groups for display. SearchInDb picks the query by search type and keeps the rows in _resultDb
 * only while the grouping helpers read them. Person searches group rows by each matching actor or
 * director name, and every other kind groups each row under its own item id. Transformers builds
 * one SearchItem per item, shares it between groups, ranks groups and prefixes episode titles with
 * their show title.
 */
using System.Collections.Generic;
using System.Linq;
using Renvetec.Api.Common;
using Renvetec.DataAccessLayer.DataAccessObjects;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using Renvetec.Models.Common;
using ItemType = Renvetec.Models.Common.ItemType;

namespace Renvetec.BusinessLayer.SearchEngine
{
    public class Search
    {
        private readonly SearchType _type;
        private readonly string _wordSearch;
        /// <summary>
        /// Rows of the current query; set inside SearchInDb and read by the grouping helpers, which
        /// is why those helpers must run after the repository call.
        /// </summary>
        private List<ResultSearchDb> _resultDb;

        public Search(SearchType type, string wordSearch)
        {
            _type = type;
            // Lowercased once here so the words split from it compare directly with the lowercased
            // name tokens in GroupByWordAndRoleType.
            _wordSearch = wordSearch.ToLower();
        }

        public SearchObject[] SearchInDb(Repository repository, bool isAllowedForChildren)
        {
            var databaseResults = new Dictionary<string, List<ResultSearchDb>>();
            // Splits on spaces and keeps only words of two or more characters, so "a tom hanks"
            // gives ["tom", "hanks"]; these words drive both the person query and the ranking.
            var searchWords = _wordSearch.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length >= 2).ToArray();
            var titleLike = PrepareWordInOrMatchParamater(searchWords);

            switch (_type)
            {
                case SearchType.Actors:
                    _resultDb = repository.ItemRepository.SearchActors(titleLike, isAllowedForChildren);
                    databaseResults = GroupByWordAndRoleType(RoleType.Actor, searchWords);
                    break;

                case SearchType.Directors:
                    _resultDb = repository.ItemRepository.SearchDirectors(titleLike, isAllowedForChildren);
                    databaseResults = GroupByWordAndRoleType(RoleType.Director, searchWords);
                    break;

                case SearchType.Albums:
                    _resultDb = repository.ItemRepository.SearchAlbum(_wordSearch);
                    databaseResults = ForReturn();
                    break;

                case SearchType.TvShow:
                    _resultDb = repository.ItemRepository.SearchTvShowTitle(_wordSearch, isAllowedForChildren);
                    databaseResults = ForReturn();
                    break;

                case SearchType.TvShowEpisode:
                    _resultDb = repository.ItemRepository.SearchTvShowEpisodeTitle(_wordSearch, isAllowedForChildren);
                    databaseResults = ForReturn();
                    break;

                case SearchType.Movie:
                    _resultDb = repository.ItemRepository.SearchMovieTitle(_wordSearch, isAllowedForChildren);
                    databaseResults = ForReturn();
                    break;

                case SearchType.Playlists:
                    _resultDb = repository.ItemRepository.SearchPlaylist(_wordSearch);
                    databaseResults = ForReturn();
                    break;
            }
            // Clears the rows once grouped, so the next call starts fresh; a search type with no
            // case above leaves the empty dictionary and yields an empty array.
            _resultDb = null;
            return Transformers(databaseResults, repository, searchWords);
        }

        /// <summary>
        /// Builds the OR pattern used by person searches: ["tom", "hanks"] becomes "*tom OR
        /// hanks*", and no words give an empty string.
        /// </summary>
        private string PrepareWordInOrMatchParamater(string[] keywords)
        {
            if(keywords.Length == 0)
            {
                return "";
            }
            return string.Format("*{0}*",string.Join(" OR ", keywords));
        }

        /// <summary>
        /// Returns null only when no rows are loaded or the role type is neither Actor nor
        /// Director; Transformers then returns null as well.
        /// </summary>
        private Dictionary<string, List<ResultSearchDb>> GroupByWordAndRoleType(RoleType roleType, string[] searchWords)
        {
            var result = new Dictionary<string, List<ResultSearchDb>>();
            if (_resultDb == null || (roleType != RoleType.Actor && roleType != RoleType.Director))
                return null;
            foreach (var resultSearch in _resultDb)
            {
                // Names are pipe-separated; a name is kept only when one of its lowercased
                // space-separated tokens equals a search word exactly, so for "tom" the entry "Tom
                // Hanks|Meg Ryan" keeps only "Tom Hanks", trimmed to form the key.
                var names = roleType == RoleType.Actor ? resultSearch.Video.Actors : resultSearch.Video.Directors;
                //exclude names not containing searched words
                foreach (var name in names.Split('|').Where(a => a.ToLowerInvariant().Split(' ').Intersect(searchWords).Any()))
                {
                    var fullName = name.Trim();
                    if (result.ContainsKey(fullName))
                        result[fullName].Add(resultSearch);

                    else
                        result.Add(fullName, new List<ResultSearchDb> { resultSearch });
                }
            }
            return result;
        }

        private Dictionary<string, List<ResultSearchDb>> ForReturn()
        {
            // One group per row, keyed by item id; ToDictionary throws if two rows carry the same
            // item id.
            return _resultDb.ToDictionary(ressource => ressource.Item.Id.ToString(), ressource => new List<ResultSearchDb> { ressource });
        }

        private SearchObject[] Transformers(Dictionary<string, List<ResultSearchDb>> data, Repository repository, string[] searchWords)
        {
            if (data == null)
                return null;

            var searchObjects = new List<SearchObject>();
            // Cache by item id, so an item found under several names becomes one shared SearchItem
            // and the later show-title prefix reaches every group holding it.
            var searchItems = new Dictionary<System.Guid, SearchItem>();

            foreach (var searchResultByGroup in data)
            {
                var searchObj = new SearchObject {key = searchResultByGroup.Key, values = new SearchItem[searchResultByGroup.Value.Count]};
                var arraySearchItem = new List<SearchItem>();
                foreach (var resultSearchDb in searchResultByGroup.Value)
                {
                    if (searchItems.ContainsKey(resultSearchDb.Item.Id))
                    { arraySearchItem.Add(searchItems[resultSearchDb.Item.Id]); }
                    else
                    {
                        var currentSearch = new SearchItem
                        {
                            Id = resultSearchDb.Item.Id,
                            BackgroundHash = resultSearchDb.Item.BackgroundHash,
                            ButtonType = EnumHelper.To<ButtonType>(resultSearchDb.Item.Type),
                            Title = resultSearchDb.Item.Title,
                            IsAllowedForChildren = resultSearchDb.Item.IsAllowedForChildren,
                            DefaultSoundtrackId = resultSearchDb.Item.DefaultSoundtrackId,
                            PersonalSoundtrackId = resultSearchDb.Item.PersonalSoundtrackId,
                            LastTimeDefaultSoundtrackChecked = resultSearchDb.Item.LastTimeDefaultSoundtrackChecked.Ticks,
                            AnimatedBackgroundId = resultSearchDb.Item.AnimatedBackgroundId,
                            IsAnimatedBackgroundEnabled = resultSearchDb.Item.IsAnimatedBackgroundEnabled,
                            LastTimeAnimatedBackgroundChecked = resultSearchDb.Item.LastTimeAnimatedBackgroundChecked.Ticks
                        };

                        if (resultSearchDb.Item.Type == ItemType.TVShowEpisode)
                        {
                            if (resultSearchDb.Item != null && resultSearchDb.Item.Position != null)
                            {
                                // Position is read as season x episode: "2x5" sets SaisonNumber 2
                                // and Title " : s2e05", which gets the show title put in front
                                // later; other shapes keep the item title, and non-numeric parts
                                // make int.Parse throw.
                                var episodes = resultSearchDb.Item.Position.Split('x');
                                if (episodes.Count() == 2)
                                {
                                    currentSearch.SaisonNumber = int.Parse(episodes[0]);
                                    currentSearch.Title = string.Format(" : s{0}e{1}", int.Parse(episodes[0]), int.Parse(episodes[1]).ToString("00"));
                                }
                            }
                        }
                        arraySearchItem.Add(currentSearch);
                        searchItems.Add(currentSearch.Id, currentSearch);
                    }
                }
                // Groups whose key contains every search word as a case-insensitive substring are
                // inserted at the front, so among them the last one seen ends first; with no
                // search words All is true, every group goes to the front and the order is
                // reversed.
                searchObj.values = arraySearchItem.ToArray();

                //if every search keyword matches the key put it at the top
                if (searchWords.All(s => searchObj.key.ToLowerInvariant().Contains(s.ToLowerInvariant())))
                    searchObjects.Insert(0, searchObj);
                else
                    searchObjects.Add(searchObj);
            }

            // Fetches show titles for all episodes in one repository call, then prefixes them,
            // e.g. "Friends" + " : s2e05"; an episode with no title found keeps the bare suffix.
            var episodeItems = searchItems.Select(s => s.Value).Where(s => s.ButtonType == ButtonType.TVShowEpisode).ToList();
            var titleOfTvShows = repository.ItemRepository.GetTitleTvShowsfromEpisodes(episodeItems.Select(s => s.Id));

            foreach (var searchItem in episodeItems)
            {
                if (titleOfTvShows.ContainsKey(searchItem.Id))
                    searchItem.Title = titleOfTvShows[searchItem.Id] + searchItem.Title;
            }

            return searchObjects.ToArray();
        }
    }
}
