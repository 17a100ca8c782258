/*
 * Maps culture names such as en-US to a space-separated list of leading articles, with an empty
 * string where a language has none listed. The getter is the only way to read the table.
 */
using System.Collections.Generic;

namespace Renvetec.Common.Const
{
	public static class DefaultArticlesFilter
	{
		/// <summary>
		/// Keys are matched exactly by the default case-sensitive comparer, so en-us or a bare en
		/// finds nothing. The French and Italian lists include elided forms ending in an
		/// apostrophe, such as l'.
		/// </summary>
		private static readonly Dictionary<string, string> articlesByLanguage = new Dictionary<string, string>()
			{
				{ "bn-BD", "" },
				{ "bn-IN", "" },
				{ "cs-CZ", "" },
				{ "da-DK", "et en" },
				{ "de-DE", "ein eine einen einem eines einer der das die den dem des" },
				{ "de-LU", "ein eine einen einem eines einer der das die den dem des" },
				{ "el-GR", "ο η το τοv τη τηv του της οι τα τους τις των ένας μία ένα έναv ενός μιας" },
				{ "en-US", "the a an" },
				{ "es-ES", "el la los las un una unos unas" },
				{ "fa-IR", "" },
				{ "fi-FI", "se eräs" },
				{ "fr-FR", "le la les l' un une des" },
				{ "fr-LU", "le la les l' un une des" },
				{ "he-IL", "" },
				{ "hi-IN", "" },
				{ "ar-AE", "ال" },
				{ "hr-HR", "" },
				{ "hu-HU", "a az egy" },
				{ "id-ID", "" },
				{ "it-IT", "il l' lo i gli un uno la le un'" },
				{ "ja-JP", "" },
				{ "ko-KR", "" },
				{ "lt-LT", "" },
				{ "nl-NL", "de het een" },
				{ "pl-PL", "" },
				{ "pt-BR", "um uma o a os as" },
				{ "pt-PT", "um uma o a os as" },
				{ "ro-MD", "un o nişte" },
				{ "ro-RO", "un o nişte" },
				{ "ru-RU", "" },
				{ "sk-SK", "" },
				{ "sl-SI", "" },
				{ "sv-SE", "en ett den det" },
				{ "th-TH", "" },
				{ "tr-TR", "bir" },
				{ "uk-UA", "" },
				{ "ur-PK", "" },
				{ "vi-VN", "" },
				{ "zh-CN", "" },
				{ "zh-TW", "" }
			};

		/// <summary>
		/// A null or unlisted language returns an empty string, the same result as a listed
		/// language that has no articles.
		/// </summary>
		public static string GetDefaultArticlesFiltersForLanguage(string language)
		{
			if (language != null && articlesByLanguage.ContainsKey(language))
				return articlesByLanguage[language];

			return "";
		}
	}
}
