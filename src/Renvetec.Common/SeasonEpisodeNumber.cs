/*
 * Holds a season and episode pair as digit strings and extracts such pairs from titles.
 * ParseNumbers tries the S01E02, 1x02 and 1e02 styles in that order and adds each new pair once.
 * Only if none of those match does it fall back to a bare number between separators. Equality
 * compares Season and Episode only, ignoring DataFound, the matched text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renvetec.Common
{
	public struct SeasonEpisodeNumber : IEquatable<SeasonEpisodeNumber>
	{
		public string Episode;
		public string Season;
		public string DataFound;

		public SeasonEpisodeNumber(string season, string episode)
		{
			Season = season;
			Episode = episode;
			DataFound = null;
		}

		/// <summary>
		/// If Season fails to parse, the &amp;&amp; stops and episodePos stays 0. If only Episode
		/// fails, seasonPos keeps its parsed value while the method returns false.
		/// </summary>
		public bool TryParse(out int seasonPos, out int episodePos)
		{
			seasonPos = 0;
			episodePos = 0;
			return int.TryParse(Season, out seasonPos) && int.TryParse(Episode, out episodePos);
		}

		public static SeasonEpisodeNumber[] ParseNumbers(string title)
		{
			var result = new List<SeasonEpisodeNumber>();

			// The 0* prefixes absorb leading zeros, so S01E02 yields Season 1 and Episode 2;
			// spaces, dashes or underscores may sit between the parts.
			var match = Regex.Match(title, "[sS]0*([0-9]+)[\\s-_]*[eE]0*([0-9]+)");
			while (match.Success)
			{
				var newOne = new SeasonEpisodeNumber
				{
					Season = match.Result("$1"),
					Episode = match.Result("$2"),
					DataFound = match.Value
				};
				if (result.Any(e => e.Season == newOne.Season && e.Episode == newOne.Episode) == false)
				{
					result.Add(newOne);
				}
				match = match.NextMatch();
			}
			match = Regex.Match(title, "0*([0-9]+)[xX]0*([0-9]+)");
			while (match.Success)
			{
				var newOne = new SeasonEpisodeNumber
				{
					Season = match.Result("$1"),
					Episode = match.Result("$2"),
					DataFound = match.Value
				};
				if (result.Any(e => e.Season == newOne.Season && e.Episode == newOne.Episode) == false)
				{
					result.Add(newOne);
				}
				match = match.NextMatch();
			}

			// This pattern also matches the 01E02 tail of an S01E02 token, and the duplicate check
			// then drops that repeat.
			match = Regex.Match(title, "0*([0-9]+)[eE]0*([0-9]+)");
			while (match.Success)
			{
				var newOne = new SeasonEpisodeNumber
				{
					Season = match.Result("$1"),
					Episode = match.Result("$2"),
					DataFound = match.Value
				};
				if (result.Any(e => e.Season == newOne.Season && e.Episode == newOne.Episode) == false)
				{
					result.Add(newOne);
				}
				match = match.NextMatch();
			}

			if (result.Count == 0)
			{
				// Runs only when the explicit patterns found nothing. For example, " 102 "
				// backtracks to Season 1 and Episode 02.
				match = Regex.Match(title, "[\\s-_]+([0-1]?[0-9])[\\s-_]*([0-9][0-9])[\\s-_]+");
				while (match.Success)
				{
					var newOne = new SeasonEpisodeNumber
					{
						Season = match.Result("$1"),
						Episode = match.Result("$2"),
						DataFound = match.Value
					};
					if (result.Any(e => e.Season == newOne.Season && e.Episode == newOne.Episode) == false)
					{
						result.Add(newOne);
					}
					match = match.NextMatch();
				}
			}

			return result.Distinct().ToArray();
		}

		public override string ToString()
		{
			return string.Format("S{0}E{1}", Season, Episode);
		}

		public bool Equals(SeasonEpisodeNumber other)
		{
			return Episode == other.Episode && Season == other.Season;
		}
	}
}
