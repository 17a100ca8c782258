/*
 * Holds the texts of each supported language in a static table keyed by culture name.
 * GetDictionary picks a language's texts, and Translate looks up a "section.key" pair in them,
 * returning the key itself when the text is missing.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Renvetec.Framework.Localization
{
    /// <summary>
    /// The languages of the server and their texts, by section and key
    /// </summary>
    public class LanguageDictionary
    {
        /// <summary>
        /// Keys must be culture names that CultureInfo accepts, because GetLanguages builds a
        /// CultureInfo from each one.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Texts = new Dictionary<string, Dictionary<string, string>>
        {
            { "en-US", new Dictionary<string, string> { { "FrequentWords.Words", "the;and;you;that;was;for;are;with;his;they;this;have;what;not;but" } } },
            { "fr-FR", new Dictionary<string, string> { { "FrequentWords.Words", "le;la;les;et;est;vous;que;qui;une;des;pas;pour;dans;sur;mais" } } },
            { "de-DE", new Dictionary<string, string> { { "FrequentWords.Words", "der;die;das;und;ist;nicht;ich;sie;ein;eine;mit;auf;für;aber;was" } } },
            { "es-ES", new Dictionary<string, string> { { "FrequentWords.Words", "el;los;las;que;y;es;una;por;para;con;pero;como;está;del;qué" } } },
        };

        private readonly Dictionary<string, string> _texts;

        private LanguageDictionary(Dictionary<string, string> texts)
        {
            _texts = texts;
        }

        public static IEnumerable<CultureInfo> GetLanguages()
        {
            // A new set of CultureInfo objects is built every time the result is enumerated.
            return Texts.Keys.Select(name => new CultureInfo(name));
        }

        public static LanguageDictionary GetDictionary(CultureInfo language)
        {
            Dictionary<string, string> texts;
            // Only exact names match. For example, "fr-CA" is not found and gets the en-US texts.
            return new LanguageDictionary(Texts.TryGetValue(language.Name, out texts) ? texts : Texts["en-US"]);
        }

        /// <summary>
        /// The text of the key in the section, or the key itself when the language has none
        /// </summary>
        public string Translate(string section, string key)
        {
            string text;
            // For example, ("FrequentWords", "Words") looks up "FrequentWords.Words" and returns a
            // semicolon-separated word list. An unknown key returns just "Words".
            return _texts.TryGetValue(section + "." + key, out text) ? text : key;
        }
    }
}
