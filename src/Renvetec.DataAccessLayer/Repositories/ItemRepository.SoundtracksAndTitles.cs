/*
 * Keeps item records in order: it queries items and their links, builds the sortable forms of a
 * title, and sets soundtrack and animated-background fields, sometimes on child items too. Most
 * writes hand an Action<Item> to UpdateMe or UpdateMeAndChilds, and UpdateMe's bool result is
 * passed back as success. Changes to children loop over GetUnorderedChilds. SetItemTitle runs
 * RemoveArticle, then RemoveDiacriticsAndAddTildeForOtherChar, then FormatTitleInInteger, so the
 * sort fields always come from the same cleaned title.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Globalization;
using Renvetec.Common.Database;

using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Repositories
{
    /// <summary>
    /// Item repository
    /// </summary>
    public partial class ItemRepository : RepositoryBase
    {
        /// <summary>
        /// Get all empty items based on the type to consider (ex. Movie, TvShows)
        /// </summary>
        /// <param name="typesToConsider">The types to consider</param>
        /// <returns>An array containing the empty items</returns>
        public Item[] GetActiveEmptyItems(ItemType[] typesToConsider)
        {
            // Finds active items of the given types whose Id never appears as a ParentId in Links,
            // meaning items with no children linked to them. The query runs only when ToArray is
            // called below.
            var arrayToSend = from i in Entities.Items
                              where typesToConsider.Contains(i.Type)
                              && !i.IsDisabled
                              && !(from j in Entities.Links select j.ParentId).Contains(i.Id)
                              select i;

            return arrayToSend.ToArray();
        }

        /// <summary>
        /// Get the orphan items
        /// </summary>
        /// <returns>An array containing the orphan item ids</returns>
        public Guid[] GetOrphanItems()
        {
            // Finds links whose ParentId matches no existing item.
            var orphanLinks = from i in Entities.Links
                            where !(from j in Entities.Items select j.Id).Contains(i.ParentId)
                            select i;

            // Returns the ChildId of each orphan link, not the link itself. A child found under
            // several orphan links appears once per link.
            return orphanLinks.ToArray().Select(i => i.ChildId).ToArray();
        }

        /// <summary>
        /// Parses an optional minus sign and the leading digits: "12 Monkeys" gives 12 and "-5
        /// test" gives -5. A title with no leading digits, or digits too large for int.Parse (it
        /// throws OverflowException), gives Int32.MaxValue.
        /// </summary>
        private int FormatTitleInInteger(string title)
        {
            const int max = Int32.MaxValue;
            var value = max;
            var match = Regex.Match(title, @"^-?\d+");
            try
            {
                if (match.Success)
                    value = int.Parse(match.Value);
            }
            catch (Exception)
            {
                value = max;
            }
            return value;
        }

        /// <summary>
        /// Adds a "~" when the first character is an OtherLetter, a letter with no case. FormD then
        /// splits accented letters into a base letter plus combining marks, the marks are dropped,
        /// and the text is recombined and lowercased with the current culture: "Élan" becomes
        /// "elan". A null text gets past the first check and throws at Normalize.
        /// </summary>
        public string RemoveDiacriticsAndAddTildeForOtherChar(string text)
        {
            if (!String.IsNullOrEmpty(text))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(text[0]) == UnicodeCategory.OtherLetter)
                {
                    text = "~" + text;
                }
            }
            var normalizedString = text.Normalize(NormalizationForm.FormD);
            var stringBuilder = new StringBuilder();

            foreach(char c in normalizedString)
            {
                UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(c);
                if(uc != UnicodeCategory.NonSpacingMark)
                {
                    stringBuilder.Append(c);
                }            
            }

            return stringBuilder.ToString()
                     .Normalize(NormalizationForm.FormC)
                     .ToLower();
        }

        public string RemoveArticle(string title)
        {
            // The setting holds a list of articles separated by spaces. If it is empty, the title
            // comes back unchanged.
            var articlesString = Repository.SettingsRepository.GetDictValue(DatabaseParameters.ArticleFilter);

            if (string.IsNullOrEmpty(articlesString))
                return title;

            var articles = articlesString.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);

            var lowerTitle = title.ToLowerInvariant();
            foreach (var currentArticle in articles)
            {
                // A space is added so that "the" matches "the Matrix" but not "Theater". An
                // article ending in an apostrophe is matched with no space, so "l'" turns
                // "L'Avion" into "Avion".
                var article = currentArticle;

                // Add space after an article expect after '
                if (!article.EndsWith("'"))
                    article += " ";

                // The first article that matches, in settings order, is removed, and only one is
                // removed. The Substring keeps the title's original case.
                if (lowerTitle.StartsWith(article.ToLower()))
                {
                    int length = article.Length;
                    return title.Substring(length, title.Length - length);
                }
            }

            return title;
        }

        /// <summary>
        /// Title keeps the raw text. TitleWithoutDiacritics gets the cleaned text. TitleInInteger
        /// is parsed from the cleaned text, or from the raw title if the cleaned text is blank. For
        /// example, "The 300 Spartans" with "the" in the settings gives "300 spartans" and 300.
        /// Titles that were given a "~" prefix never start with digits, so they get Int32.MaxValue.
        /// </summary>
        public void SetItemTitle(Item item, string title)
        {
            if (item == null)
                return;

            if (title == null)
                title = string.Empty;

            item.Title = title;

            title = RemoveArticle(title);
            title = RemoveDiacriticsAndAddTildeForOtherChar(title);
            item.TitleWithoutDiacritics = title;
            item.TitleInInteger = FormatTitleInInteger(!String.IsNullOrWhiteSpace(title) ? title : item.Title);
        }

        /// <summary>
        /// Stamps the item and then each of its parents with the current UTC time. It stops and
        /// returns false at the first update that fails; updates already done stay done. Any
        /// exception also gives false.
        /// </summary>
        public bool DeleteFromNextModule(Guid itemId)
        {
            try
            {
                if (!UpdateMe(itemId, (k) => k.DeleteFromNext = DateTime.UtcNow)) return false;

                var parentIds = LinkRepository.GetListParentId(itemId);

                foreach (var parentId in parentIds)
                {
                    if (!UpdateMe(parentId, (k) => k.DeleteFromNext = DateTime.UtcNow)) return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        public bool AddSoundtrackToItem(Guid itemIdToAssociate, string soundtrackId)
        {
            Action<Item> myTmpAction = k => k.PersonalSoundtrackId = soundtrackId;
            return UpdateMe(itemIdToAssociate, myTmpAction);
        }

        /// <summary>
        /// Writes straight to the given entity instead of going through UpdateMe. It returns the
        /// old personal soundtrack id only if that id was non-empty and differs from the new one;
        /// otherwise it returns null. TV shows and seasons also pass the id on to their children.
        /// </summary>
        public string UpdateSoundtrackItemIfExistsAndChild(string soundtrackId, Item itemToUpdate)
        {
            string previoustSoundtrackId = null;
            if (itemToUpdate != null)
            {
                if (!string.IsNullOrEmpty(itemToUpdate.PersonalSoundtrackId) && itemToUpdate.PersonalSoundtrackId != soundtrackId)
                    previoustSoundtrackId = itemToUpdate.PersonalSoundtrackId;
                itemToUpdate.PersonalSoundtrackId = soundtrackId;
                switch (itemToUpdate.Type)
                {
                    case ItemType.TVShow:
                    case ItemType.TVShowSeason:
                        AddSoundtrackToItemChild(itemToUpdate.Id, soundtrackId);
                        break;
                }
            }

            return previoustSoundtrackId;
        }

        /// <summary>
        /// Records when the default soundtrack was last checked, along with the new value, in a
        /// single update.
        /// </summary>
        public bool AddDefaultSoundtrackToItem(Guid itemIdToAssociate, string defaultSoundtrack)
        {
            Action<Item> myTmpAction = k =>
                {
                    k.LastTimeDefaultSoundtrackChecked = DateTime.UtcNow;
                    k.DefaultSoundtrackId = defaultSoundtrack;
                };

            return UpdateMe(itemIdToAssociate, myTmpAction);
        }

        /// <summary>
        /// The result of each child update is ignored.
        /// </summary>
        public void AddSoundtrackToItemChild(Guid itemIdToAssociate, string soundtrackId)
        {
            var unorderedChilds = GetUnorderedChilds(itemIdToAssociate);
            foreach (var unorderedIds in unorderedChilds)
            {
                AddSoundtrackToItem(unorderedIds, soundtrackId);
            }
        }

        /// <summary>
        /// The order matters. First the item must exist. Then the check time is stamped on the item
        /// and its children even when the new value is empty or unchanged, and in both those cases
        /// the method returns false. It returns true only when the default soundtrack really
        /// changed, and that change reaches the children only for TV shows and seasons.
        /// </summary>
        public bool UpdateDefaultSoundtrackItemAndChild(Guid itemId, string newDefaultSoundtrack)
        {
            var itemToUpdate = Entities.Items.SingleOrDefault(k => k.Id == itemId);
            if (itemToUpdate == null)
                return false;

            SetLastTimeDefaultSoundtrackCheckedToNow(itemId);

            if (string.IsNullOrEmpty(newDefaultSoundtrack))
                return false;

            if (newDefaultSoundtrack == itemToUpdate.DefaultSoundtrackId)
                return false;

            itemToUpdate.DefaultSoundtrackId = newDefaultSoundtrack;
            switch (itemToUpdate.Type)
            {
                case ItemType.TVShow:
                case ItemType.TVShowSeason:
                    AddDefaultSoundtrackToItemChild(itemToUpdate.Id, newDefaultSoundtrack);
                    break;
            }
            return true;
        }

        private void SetLastTimeDefaultSoundtrackCheckedToNow(Guid itemId)
        {
            Action<Item> myTmpAction = k => k.LastTimeDefaultSoundtrackChecked = DateTime.UtcNow;
            UpdateMeAndChilds(itemId, myTmpAction);
        }

        public void AddDefaultSoundtrackToItemChild(Guid itemIdToAssociate, string soundtrackId)
        {
            var unorderedChilds = GetUnorderedChilds(itemIdToAssociate);
            foreach (var unorderedIds in unorderedChilds)
            {
                AddDefaultSoundtrackToItem(unorderedIds, soundtrackId);
            }
        }

        /// <summary>
        /// Clears the personal soundtrack on the item and its children through UpdateMeAndChilds.
        /// </summary>
        public void DeletePersonnalSoundtrack(Guid buttonId)
        {
            Action<Item> myTmpAction = k => k.PersonalSoundtrackId = null;
            UpdateMeAndChilds(buttonId, myTmpAction);
        }

        /// <summary>
        /// Unlike the default-soundtrack update, this stamps the check time on the item only. It
        /// does not compare with the current value, so any non-empty id returns true. No children
        /// are updated.
        /// </summary>
        public bool UpdateAnimatedBackgroundItem(Guid itemId, string newAnimatedBackgroundId)
        {
            var itemToUpdate = Entities.Items.SingleOrDefault(k => k.Id == itemId);
            if (itemToUpdate == null)
                return false;

            SetLastTimeAnimatedBackgroundCheckedToNow(itemId);

            if (string.IsNullOrEmpty(newAnimatedBackgroundId))
                return false;

            itemToUpdate.AnimatedBackgroundId = newAnimatedBackgroundId;

            return true;
        }

        public void SetLastTimeAnimatedBackgroundCheckedToNow(Guid itemId)
        {
            Action<Item> myTmpAction = k => k.LastTimeAnimatedBackgroundChecked = DateTime.UtcNow;
            UpdateMe(itemId, myTmpAction);
        }

        public void SetIsAnimatedBackgroundEnabled(Guid itemId, bool isAnimatedBackgroundEnabled)
        {
            Action<Item> myTmpAction = k => k.IsAnimatedBackgroundEnabled = isAnimatedBackgroundEnabled;
            UpdateMe(itemId, myTmpAction);
        }

        /// <summary>
        /// The bool returned for each child is ignored.
        /// </summary>
        public void AddAnimatedBackgroundToItemChild(Guid itemIdToAssociate, string newAnimatedBackgroundId)
        {
            var unorderedChilds = GetUnorderedChilds(itemIdToAssociate);
            foreach (var unorderedIds in unorderedChilds)
            {
                AddAnimatedBackgroundToItem(unorderedIds, newAnimatedBackgroundId);
            }

        }

        /// <summary>
        /// Assigning a background also turns it on and records the check time in the same update.
        /// </summary>
        public bool AddAnimatedBackgroundToItem(Guid itemIdToAssociate, string newAnimatedBackgroundId)
        {
            Action<Item> myTmpAction = k =>
            {
                k.LastTimeAnimatedBackgroundChecked = DateTime.UtcNow;
                k.AnimatedBackgroundId = newAnimatedBackgroundId;
                k.IsAnimatedBackgroundEnabled = true;
            };
            return UpdateMe(itemIdToAssociate, myTmpAction);
        }

        /// <summary>
        /// Documentaries are counted along with movies.
        /// </summary>
        public int GetNbActiveMoviesInDatabase()
        {
            return Entities.Items.Where(itm => (itm.Type == ItemType.Movie || itm.Type == ItemType.Documentary) && !itm.IsDisabled).Count();
        }

        public int GetNbActiveGroupInDatabase()
        {
            return Entities.Items.Where(itm => itm.Type == ItemType.CustomGroup && !itm.IsDisabled).Count();
        }
        public int GetNbActiveTvShowsInDatabase()
        {
            return Entities.Items.Where(itm => itm.Type == ItemType.TVShow && !itm.IsDisabled).Count();
        }
        public int GetNbActiveTvShowsSeasonInDatabase()
        {
            return Entities.Items.Where(itm => itm.Type == ItemType.TVShowSeason && !itm.IsDisabled).Count();
        }

        public int GetNbActiveTvShowsEpisodesInDatabase()
        {
            return Entities.Items.Where(itm => itm.Type == ItemType.TVShowEpisode && !itm.IsDisabled).Count();
        }

        /// <summary>
        /// Strips marks the same way as RemoveDiacriticsAndAddTildeForOtherChar, but adds no "~"
        /// and lowercases with the invariant culture, so the result does not depend on the current
        /// culture. A null text throws.
        /// </summary>
        public string ToLowerInvariantAndWithoutDiacritics(string text)
        {
            var normalizedString = text.Normalize(NormalizationForm.FormD);
            var stringBuilder = new StringBuilder();

            foreach (char c in normalizedString)
            {
                UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(c);
                if (uc != UnicodeCategory.NonSpacingMark)
                {
                    stringBuilder.Append(c);
                }
            }

            return stringBuilder.ToString()
                .Normalize(NormalizationForm.FormC)
                .ToLowerInvariant();
        }
    }
}
