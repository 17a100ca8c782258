using System.Net;
using System.Text.RegularExpressions;

namespace Renvetec.Framework
{
    public static class RegexExtension
    {
        /// <summary>
        /// The replacement pattern applied to the match (e.g. "$1"), HTML entities decoded
        /// </summary>
        public static string ResultHtmlDecode(this Match match, string replacement)
        {
            // Result expands $1 or ${name} first, and decoding follows, so a captured "&amp;"
            // becomes "&".
            return WebUtility.HtmlDecode(match.Result(replacement));
        }
    }
}
