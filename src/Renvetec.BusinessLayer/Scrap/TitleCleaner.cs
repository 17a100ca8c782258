using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ServiceStack;

namespace Renvetec.BusinessLayer.Scrap
{
    public class TitleCleaner
    {
        private bool _isExcludeAtFirstFind;
        /// <summary>
        /// Static, so every instance shares one exclusion set and the last InitFromString or
        /// AddExclusionList call wins for all of them. _isExcludeAtFirstFind stays per instance.
        /// </summary>
        private static HashSet<string> _exclusionDictionnary;

        /// <summary>
        /// Clean a title.
        /// </summary>
        /// <param name="movieTitle"></param>
        /// <returns></returns>
        public string CleanMovieTitle(string movieTitle)
        {
            if (movieTitle == null) {
                return null;
            }

            var cleanMovieTitle = movieTitle;

            // Read from the raw title, because the bracket removal below deletes "(1999)" before
            // the year could be found.
            var year = GetYear(movieTitle);

            char[] uglyDelimeterArray = new[] { '.', '-', '_',  '[', ']', '(', ')', '{', '}', ',', ';', '?', '!' };

            // Exclusions are stored lowercased and the regex match is case-sensitive, so the title
            // must be lowercased first.
            cleanMovieTitle = cleanMovieTitle.ToLowerInvariant();

            // Remove brackets.
            cleanMovieTitle = new Regex(@"(\[[^\]]*\])").Replace(cleanMovieTitle, " ");
            cleanMovieTitle = new Regex(@"(\([^\)]*\))").Replace(cleanMovieTitle, " ");
            cleanMovieTitle = new Regex(@"(\{[^\}]*\})").Replace(cleanMovieTitle, " ");

            // Replace all ugly delimeter by a space.
            foreach (char t in uglyDelimeterArray)
            {
                cleanMovieTitle = cleanMovieTitle.Replace(t, ' ');
            }


            //mettre des separateurs au debut et à la fin du titre.
            cleanMovieTitle = " " + cleanMovieTitle + " ";
            int firstExcludeIndex = cleanMovieTitle.Length;

            // One of the init methods must run first; a null set throws here.
            foreach (var exclusion in _exclusionDictionnary)
            {
                // Whole-word match only. The padding added above lets the first and last words
                // match too.
                var excludeRegex = new Regex(@"\s+(" + Regex.Escape(exclusion) + @")\s+");
                var match = excludeRegex.Match(cleanMovieTitle);

                if (match.Success)
                {
                    //remplace par un espace pour éviter que les mots se collent entre eux.
                    cleanMovieTitle = excludeRegex.Replace(cleanMovieTitle, " ");
                    if (match.Index < firstExcludeIndex) {
                        firstExcludeIndex = match.Index;
                    }
                }
            }
            if (_isExcludeAtFirstFind)
            {
                // With no match firstExcludeIndex is still Length, so the title is kept whole.
                // Otherwise everything from the earliest exclusion on is dropped.
                cleanMovieTitle = cleanMovieTitle.Substring(0, firstExcludeIndex);
            }

            // Don't forget to remove the year. TheMovieDb do not like it

            //suppression de l'année
            if (year != null) {
                // Removes any bare copy of the bracketed year still in the title, e.g. "matrix
                // 1999 [1999]".
                cleanMovieTitle = cleanMovieTitle.Replace(year, " "); 
            }

            // Remove double whitespaces
            while (cleanMovieTitle.Contains("  "))
            {
                cleanMovieTitle = cleanMovieTitle.Replace("  ", " ");
            }

            // Trim it
            cleanMovieTitle = cleanMovieTitle.Trim();


            return cleanMovieTitle;
        }

        public string GetYear(string title)
        {
            string year = null;

            // The classes also accept '|' as a bracket. Only years 1900–2099 match.
            Regex regex = new Regex(@"([(|\[]((19|20)[0-9][0-9])[)|\]])");
            Match m;
            for (m = regex.Match(title); m.Success; m = m.NextMatch())
            {
                // Keeps the last match, so "film (1984) [2012]" gives "2012".
                year = m.Result(@"$2");
            }

            return year;
        }


        /// <summary>
        /// Clean a music album title
        /// </summary>
        /// <param name="albumTitle"></param>
        /// <returns></returns>
        public string CleanAlbumTitle(string albumTitle)
        {
            albumTitle = Regex.Replace(albumTitle, @"[_\-\.\(\)\[\]\,@]", " ");
            // Parallel to charSearch by index; both hold 27 entries.
            char[] charReplacement = new char[27] { 'a', 'a', 'a', 'a', 'a', 'a', 'c', 'e', 'e', 'e', 'e', 'i', 'i', 'i', 'i', 'n', 'o', 'o', 'o', 'o', 'o', 'u', 'u', 'u', 'u', 'y', 'y' };
            char[] charSearch = new char[27] { 'à', 'á', 'â', 'ã', 'ä', 'å', 'ç', 'é', 'è', 'ê', 'ë', 'ì', 'í', 'î', 'ï', 'ñ', 'ò', 'ó', 'ô', 'ö', 'õ', 'ù', 'ú', 'û', 'ü', 'ý', 'ÿ' };
            for (int i = 0; i < charSearch.Length; i++)
            {
                albumTitle = albumTitle.Replace(charSearch[i], charReplacement[i]);
            }
            //Probleme d'espace =
            // "Vous avez perdu! - Opération OVNI sur Paris" 
            // "Vous avez perdu!- Opération OVNI sur Paris" 
            // "Vous avez perdu! -Opération OVNI sur Paris" 
            // Fix for multiple whitespace
            return Regex.Replace(albumTitle.Trim(), @"\s?\s{2,}?\s?", " ");
        }

        public void AddExclusionList(string[] wordArray, bool reset = false)
        {
            if (_exclusionDictionnary == null || reset) {
                _exclusionDictionnary = new HashSet<string>();
            }
            // Drops single digits only; longer numbers are kept.
            var rgxIsNumber = new Regex(@"^[0-9]$");

            // Split exclusion words
            if (wordArray != null)
            {
                // Words are normalized like titles: "dir.cut" becomes the phrase "dir cut".
                foreach (var t in wordArray.Select(t => t.Replace(".", " ").Replace("[", "").Replace("]", "").Replace("(", "").Replace(")", "").Trim()))
                {
                    if (!String.IsNullOrWhiteSpace(t) && !_exclusionDictionnary.Contains(t) && !rgxIsNumber.IsMatch(t))
                    {
                        _exclusionDictionnary.Add(t.ToLowerInvariant());    // OMG, cette lib n'est pas case insensitive par défault ?!?!!?
                    }
                }
            }
            
            _exclusionDictionnary = _exclusionDictionnary
                .OrderByDescending(k => k.Length)
                .Distinct()
                .ToHashSet();
        }

        public void InitFromString(string excludedWords, bool isExcludeAtFirstFind)
        {
            if (excludedWords == null) {
                excludedWords = "";
            }
            
            _isExcludeAtFirstFind = isExcludeAtFirstFind;
            _exclusionDictionnary = new HashSet<string>();

            AddExclusionList(excludedWords.Split(new []{" "}, StringSplitOptions.RemoveEmptyEntries));
        }

        public string GetExclusionListInString()
        {
            return _exclusionDictionnary == null ? 
                string.Empty : 
                String.Join(" ", _exclusionDictionnary.ToArray()); // Optimize memory, don't use ToList
        }
    }
}
