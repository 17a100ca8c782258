/*
 * Reads a runtime text as minutes with one anchored pattern: an optional number before "h", then
 * an optional number of minutes. Any text after the match is ignored, and the result is null when
 * neither number is found.
 */
using System.Text.RegularExpressions;

namespace Renvetec.Framework
{
    /// <summary>
    /// A running time in minutes from its text: "1 h 30 min", "1h 30mn", "95 min", "95"
    /// </summary>
    public static class ParseRuntime
    {
        private static readonly Regex HoursMinutes = new Regex(@"^\s*(?:(\d+)\s*h(?:ours?)?)?\s*(?:(\d+)\s*(?:mn|min|minutes?|m)?)?", RegexOptions.IgnoreCase);

        public static int? ParseRun(string runtime)
        {
            if (string.IsNullOrWhiteSpace(runtime))
                return null;

            var match = HoursMinutes.Match(runtime);
            if (!match.Groups[1].Success && !match.Groups[2].Success)
                return null;

            var hours = match.Groups[1].Success ? int.Parse(match.Groups[1].Value) : 0;
            var minutes = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0;
            // "1 h 30 min" gives 1 * 60 + 30 = 90, "2h" gives 120 and "95" gives 95.
            return hours * 60 + minutes;
        }
    }
}
