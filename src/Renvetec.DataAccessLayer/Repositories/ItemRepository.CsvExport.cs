/*
 * Reads the Entities context to build three exports: the titles of enabled movies, custom items,
 * seasons and shows, with an optional children-only filter; a semicolon-separated text table of
 * video and audio details for movies and episodes; and an array of every folder. GenerateCsv pairs
 * items with videos that share the same Id. It then uses two dictionaries, seasons by Id and
 * season-to-episode links keyed by episode Id, to prefix each episode title with its season. Each
 * query is read when ToList, ToArray or ToDictionary runs, and any filtering after that happens in
 * memory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Repositories
{
    public partial class ItemRepository : RepositoryBase
    {
        /// <summary>
        /// Returns the diacritic-free titles in a fixed order: movies and custom items first, then
        /// seasons, then shows. Duplicate titles are kept.
        /// </summary>
        public List<string> GetListOfObjectNamesForAllModule(bool IsParentalControlActive)
        {
            // Skips movies and custom items that are the child of any Favorite link. Seasons and
            // shows are not checked against favorites.
            var movies =
                    Entities.Items
                        .Where(i => (i.Type == ItemType.Movie || i.Type == ItemType.Custom) && i.IsDisabled == false && !this.Entities.Links.Where(l => l.Type == LinkType.Favorite).Select(l => l.ChildId).Contains(i.Id))
                        .ToList()
                ;
            var seasons = Entities.Items.Where(i => i.Type == ItemType.TVShowSeason && !i.IsDisabled).ToList();
            var tvshow = Entities.Items.Where(i => i.Type == ItemType.TVShow && !i.IsDisabled).ToList();

            // This filter runs in memory on the lists already loaded, so every enabled item is
            // read even when the filter drops most of them.
            if (IsParentalControlActive)
            {
                movies = movies.Where(i => i.IsAllowedForChildren).ToList();
                seasons = seasons.Where(i => i.IsAllowedForChildren).ToList();
                tvshow = tvshow.Where(i => i.IsAllowedForChildren).ToList();
            }

            var allItemsList = new List<Item>();
            allItemsList.AddRange(movies);
            allItemsList.AddRange(seasons);
            allItemsList.AddRange(tvshow);

            var allTitleList = allItemsList.Select(i => i.TitleWithoutDiacritics).ToList();

            return allTitleList;
        }

        /// <summary>
        /// Returns true only when data has text and contains no character from U+4E00 to U+9FFF,
        /// the CJK Unified Ideographs block. Null, empty or whitespace-only input gives false. For
        /// example, "Matrix" gives true, while a title holding one such ideograph gives false.
        /// </summary>
        public bool IsNotTitleCjkIdeographLanguage(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return false;
            }
            var regex = new Regex(@"^[^一-鿿]*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return regex.IsMatch(data);
        }

        /// <summary>
        /// Returns the header line, then one row per movie or custom item, then one row per
        /// episode. Every field, the last included, ends with a semicolon, and every row ends with
        /// Environment.NewLine.
        /// </summary>
        public string GenerateCsv()
        {

            // The join keeps only items that have a video row with the same Id.
            var movies =
                 (from item in Entities.Items
                  from video in Entities.Videos
                  where item.Id == video.Id && (item.Type == ItemType.Movie || item.Type == ItemType.Custom) && item.IsDisabled == false
                  select new { video, item }
                 ).ToArray();

            var episodes =
                (from item in Entities.Items
                 from video in Entities.Videos
                 where item.Id == video.Id && item.Type == ItemType.TVShowEpisode && item.IsDisabled == false
                 select new { video, item }
                ).ToArray();

            // ToDictionary throws ArgumentException on a duplicate key. For the link dictionary,
            // this happens when one episode is the child of two SeasonToEpisode links.
            var seasons = Entities.Items.Where(item => item.Type == ItemType.TVShowSeason && item.IsDisabled == false).Select(item => new { item }).ToDictionary(k => k.item.Id);
            var season_episodes = Entities.Links.Where(a => a.Type == LinkType.SeasonToEpisode).Select(a => new { a.ChildId, a.ParentId }).ToDictionary(k => k.ChildId);

            StringBuilder stringBuilder = new StringBuilder();
            // Lists fourteen column names, in the same order as the fields each row appends below.
            stringBuilder.Append("TITLE;ACTORS;DIRECTORS;RUNTIME;PATH;VIDEOASPECTRATIO;VIDEODEFINITION;VIDEOCODEC;VIDEOFRAMERATE;VIDEOCOLORDEPTH;AUDIOCHANNELS;AUDIOCODEC;AUDIOFORMATPROFILE;AUDIOLANGUAGES"  + Environment.NewLine);

            foreach (var a in movies)
            {
                // Each field written from null or empty data becomes an empty field, so the
                // columns stay aligned.
                string tempString = "";                            
                tempString = tempString + (String.IsNullOrEmpty(a.item.Title)?         ";" : a.item.Title +  ";");
                // CR and LF are removed so that a multi-line cast list stays on one row. The lines
                // are joined with no separator.
                tempString = tempString + (String.IsNullOrEmpty(a.video.Actors) ?       ";" : a.video.Actors.Replace("\r", "").Replace("\n", "") + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.Directors) ?     ";" : a.video.Directors.Replace("\r", "").Replace("\n", "") + ";");
                // Runtime is written as its string form, with no empty check.
                tempString = tempString + (a.video.Runtime +                             ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.Path) ?         ";" : a.video.Path +  ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.VideoAspectRatio) ? ";" : a.video.VideoAspectRatio + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.VideoDefinition) ? ";" : a.video.VideoDefinition + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.VideoCodec) ?      ";" : a.video.VideoCodec + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.VideoFramerate) ?   ";" : a.video.VideoFramerate + ";");
                // Color depth is nullable, and a missing value gives an empty field.
                tempString = tempString + (!a.video.VideoColorDepth.HasValue ?          ";" : a.video.VideoColorDepth + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.AudioChannels) ?   ";" : a.video.AudioChannels + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.AudioCodec) ?   ";" : a.video.AudioCodec + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.AudioFormatProfile) ? ";" : a.video.AudioFormatProfile + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.AudioLanguages)? ";" : a.video.AudioLanguages + ";");                
                tempString = tempString + Environment.NewLine;
                stringBuilder.Append(tempString);
            }

            foreach (var a in episodes)
            {
                // If the episode has a SeasonToEpisode link to an enabled season, the title cell
                // becomes the season title, the episode position in parentheses, " : " and the
                // episode title. For example, season "S1", position 3 and title "Pilot" give "S1
                // (3) : Pilot;". Otherwise the cell is the plain episode title, or empty.
                string tempString = "";
                //Path season
                tempString = (season_episodes.ContainsKey(a.item.Id) && seasons.ContainsKey(season_episodes[a.item.Id].ParentId))
                    ? seasons[season_episodes[a.item.Id].ParentId].item.Title + " (" + a.item.Position + ") : " + a.item.Title + ";"
                    : (String.IsNullOrEmpty(a.item.Title) ? ";" : a.item.Title + ";");

                // The remaining thirteen fields are built exactly as in the movie rows.
                tempString = tempString + (String.IsNullOrEmpty(a.video.Actors) ? ";" : a.video.Actors.Replace("\r", "").Replace("\n", "") + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.Directors) ? ";" : a.video.Directors.Replace("\r", "").Replace("\n", "") + ";");
                tempString = tempString + (a.video.Runtime + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.Path) ? ";" : a.video.Path + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.VideoAspectRatio) ? ";" : a.video.VideoAspectRatio + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.VideoDefinition) ? ";" : a.video.VideoDefinition + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.VideoCodec) ? ";" : a.video.VideoCodec + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.VideoFramerate) ? ";" : a.video.VideoFramerate + ";");
                tempString = tempString + (!a.video.VideoColorDepth.HasValue ? ";" : a.video.VideoColorDepth + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.AudioChannels) ? ";" : a.video.AudioChannels + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.AudioCodec) ? ";" : a.video.AudioCodec + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.AudioFormatProfile) ? ";" : a.video.AudioFormatProfile + ";");
                tempString = tempString + (String.IsNullOrEmpty(a.video.AudioLanguages) ? ";" : a.video.AudioLanguages + ";");
                tempString = tempString + Environment.NewLine;
                stringBuilder.Append(tempString);
            }

            return stringBuilder.ToString();

        }

        /// <summary>
        /// Returns every folder with no filter, since Select(a =&gt; a) passes each folder through
        /// unchanged.
        /// </summary>
        public Folder[] GetAllFolders() {
            return Entities.Folders.Select(a => a).ToArray();
        }
    }
}
