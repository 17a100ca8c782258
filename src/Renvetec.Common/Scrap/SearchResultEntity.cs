/*
 * Carries one search hit from a scraper: item type, title, id, year, poster and scraper name.
 * ToString shows Title (Year), or only the title when Year is null or empty.
 */
using Renvetec.Api.Common;
using Renvetec.Models.Common;

namespace Renvetec.Common.Scrap
{
	public class SearchResultEntity
	{
		public Renvetec.Api.Common.ItemType ItemType
		{
			get;
			set;
		}

		public string Title
		{
			get;
			set;
		}

		public string Id
		{
			get;
			set;
		}

		public string Year
		{
			get;
			set;
		}

		public string Poster
		{
			get;
			set;
		}

		public Renvetec.Models.Common.ScraperName ScraperName
		{
			get;
			set;
		}

		public override string ToString()
		{
			if (string.IsNullOrEmpty(Year))
				return Title;
			return string.Format("{0} ({1})", Title, Year);
		}
	}
}
