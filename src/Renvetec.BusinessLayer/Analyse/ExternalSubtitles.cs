/*
 * Finds the languages of subtitle files stored next to a media file. GetExternalSubtitles builds
 * sibling paths with the .srt, .ttxt, .ssa, .ass and .sub extensions and sends each file that
 * exists to a scanner for its format. Each scanner pulls the text words out of its format and
 * passes them to GetLanguage. GetLanguage scores every culture by how often its frequent words
 * occur, using a per-culture word cache that is built on first use. A file that throws is logged
 * and skipped, so the other formats are still checked, and the result holds distinct two-letter
 * language codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Renvetec.Framework;
using Renvetec.Framework.Localization;

namespace Renvetec.BusinessLayer.Analyse
{
    internal static class ExternalSubtitles
    {
        /// <summary>
        /// Cache of lowercased frequent words per culture, filled on the first read of
        /// FrequentWords and then reused for the life of the process.
        /// </summary>
        private static Dictionary<CultureInfo, string[]> _frequentWords;

        /// <summary>
        /// Returns a fresh array on each read. Separators such as '}' and '-' split subtitle tags
        /// and timestamps into separate tokens.
        /// </summary>
        private static char[] Delimiters
        {
            get
            {
                return new[] { ' ', ',', ';', ':', '.', '?', '!', '/', '\\', '§', '-', '+', '*', '(', ')', '[', ']', '|', '`', '#', '&', '\'', '{', '}' };
            }
        }

        private static Dictionary<CultureInfo, string[]> FrequentWords
        {
            get
            {
                // init dictionnary
                if (_frequentWords == null)
                {
                    _frequentWords = new Dictionary<CultureInfo, string[]>();

                    foreach (var language in LanguageDictionary.GetLanguages())
                    {
                        var frequentWordsTranslation = LanguageDictionary.GetDictionary(language).Translate("FrequentWords", "Words");
                        // Each translated list is lowercased and split on ';' with empty entries
                        // dropped, so "The;And;;Of" becomes the, and, of. Add throws if
                        // GetLanguages yields the same culture twice. Because the stored words are
                        // lowercased, a word only matches in GetLanguage if the caller also
                        // lowercased it, as ScanSRT and ScanTTXT do.
                        _frequentWords.Add(language, frequentWordsTranslation.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                    }
                }

                return _frequentWords;
            }
        }

        /// <summary>
        /// Return the available external subtitles
        /// </summary>
        public static IEnumerable<string> GetExternalSubtitles(string mediaName)
        {
            var languages = new List<string>();

            var videoFileNameWithoutExtension = PathHelper.GetFileNameWithoutExtension(mediaName);
            var videoDirectoryName = Path.GetDirectoryName(mediaName);

            // GetDirectoryName returns null for a root path, so no sibling file can be built and
            // an empty list is returned.
            if (videoDirectoryName == null)
            {
                return languages;
            }

            #region SRT
            var subtitlePath1 = Path.Combine(videoDirectoryName, videoFileNameWithoutExtension + ".srt");

            if (File.Exists(subtitlePath1))
            {
                try
                {
                    var lang = ScanSRT(subtitlePath1);

                    // Only non-empty codes are kept, and Any skips a code already found for an
                    // earlier format. The same pattern repeats for each extension below.
                    if (!string.IsNullOrEmpty(lang) && !languages.Any(k => k == lang))
                    {
                        languages.Add(lang);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.GetLogger().Error("Unable to parse .SRT", e);
                }
            }
            #endregion

            #region TTXT
            var subtitlePath2 = Path.Combine(videoDirectoryName, videoFileNameWithoutExtension + ".ttxt");

            if (File.Exists(subtitlePath2))
            {
                try
                {
                    var lang = ScanTTXT(subtitlePath2);

                    if (!string.IsNullOrEmpty(lang) && !languages.Any(k => k == lang))
                    {
                        languages.Add(lang);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.GetLogger().Error("Unable to parse .TTXT", e);
                }
            }
            #endregion

            #region SSA
            // Both .ssa and .ass files go through ScanAssSsa, which reads their Dialogue lines.
            var subtitlePath3 = Path.Combine(videoDirectoryName, videoFileNameWithoutExtension + ".ssa");

            if (File.Exists(subtitlePath3))
            {
                try
                {
                    var lang = ScanAssSsa(subtitlePath3);

                    if (!string.IsNullOrEmpty(lang) && !languages.Any(k => k == lang))
                    {
                        languages.Add(lang);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.GetLogger().Error("Unable to parse .SSA", e);
                }
            }
            #endregion

            #region ASS
            var subtitlePath4 = Path.Combine(videoDirectoryName, videoFileNameWithoutExtension + ".ass");

            if (File.Exists(subtitlePath4))
            {
                try
                {
                    var lang = ScanAssSsa(subtitlePath4);

                    if (!string.IsNullOrEmpty(lang) && !languages.Any(k => k == lang))
                    {
                        languages.Add(lang);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.GetLogger().Error("Unable to parse .ASS", e);
                }
            }
            #endregion

            #region SUB
            var subtitlePath5 = Path.Combine(videoDirectoryName, videoFileNameWithoutExtension + ".sub");

            if (File.Exists(subtitlePath5))
            {
                try
                {
                    var lang = ScanSub(subtitlePath5);

                    if (!string.IsNullOrEmpty(lang) && !languages.Any(k => k == lang))
                    {
                        languages.Add(lang);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.GetLogger().Error("Unable to parse .SUB", e);
                }
            }
            #endregion

            return languages.ToArray();
        }

        private static string ScanSub(string subtitlePath)
        {
            var lines = File.ReadAllLines(subtitlePath);

            var words = new List<string>();

            foreach (var line in lines)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    // A line starting with a letter is taken whole as text.
                    if (char.IsLetter(line[0]))
                    {
                        words.AddRange(line.Split(Delimiters, StringSplitOptions.RemoveEmptyEntries));
                    }
                    else if (line[0] == '{')
                    {
                        // For a line of braced tags, the text after the last '{' is kept. For
                        // example, "{100}{200}Hello there" gives "200}Hello there", which splits
                        // into 200, Hello and there.
                        var lastIndex = line.LastIndexOf('{');
                        var sub = line.Substring(lastIndex + 1);

                        words.AddRange(sub.Split(Delimiters, StringSplitOptions.RemoveEmptyEntries));
                    }
                }
            }

            return GetLanguage(words);
        }

        private static string ScanAssSsa(string subtitlePath)
        {
            var lines = File.ReadAllLines(subtitlePath);

            var words = new List<string>();

            foreach (var line in lines)
            {
                if (line.StartsWith("Dialogue:", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Only the text after the last comma is used, so dialogue that itself contains
                    // commas adds just its final piece: "...,,Hi, you" gives " you".
                    var lastPart = line.Split(',').LastOrDefault();

                    if (lastPart != null)
                    {
                        words.AddRange(lastPart.Split(Delimiters, StringSplitOptions.RemoveEmptyEntries));
                    }
                }
            }

            return GetLanguage(words);
        }

        private static string ScanTTXT(string subtitlePath)
        {
            // The whole file is lowercased before parsing, so element and attribute names are
            // lowercased too and "//@text" also matches attributes written as Text. Every text
            // attribute at any depth is read.
            var xml = XElement.Parse(File.ReadAllText(subtitlePath).ToLower());

            var nodeValues = ((IEnumerable)xml.XPathEvaluate("//@text")).Cast<XAttribute>();

            var words = new List<string>();

            foreach (var nodeValue in nodeValues)
            {
                words.AddRange(nodeValue.Value.Split(Delimiters, StringSplitOptions.RemoveEmptyEntries));
            }

            return GetLanguage(words);
        }

        private static string ScanSRT(string subtitlePath)
        {
            var srt = File.ReadAllText(subtitlePath);
            // Index numbers and timestamps are tokenised along with the dialogue. They only count
            // if they equal a frequent word.
            return GetLanguage(srt.ToLower().Split(Delimiters, StringSplitOptions.RemoveEmptyEntries));
        }

        private static string GetLanguage(IEnumerable<string> words)
        {
            var maxScore = 0;
            CultureInfo maxCultureInfo = null;

            foreach (CultureInfo cultureInfo in FrequentWords.Keys.ToArray())
            {
                // The score sums, over the culture's frequent words, how many times each occurs in
                // words. For example, the words the, cat, the against a list holding the and a
                // scores 2. The words sequence is enumerated again for every frequent word.
                int score = FrequentWords[cultureInfo].Sum(word => words.Count(k => k == word));

                // The strict > means a culture must score above zero to be chosen, and on a tie
                // the earlier culture in dictionary order is kept. If no culture matches any word,
                // null is returned.
                if (score > maxScore)
                {
                    maxCultureInfo = cultureInfo;
                    maxScore = score;
                }
            }

            if (maxCultureInfo != null)
            {
                return maxCultureInfo.TwoLetterISOLanguageName;
            }

            return null;
        }
    }
}
