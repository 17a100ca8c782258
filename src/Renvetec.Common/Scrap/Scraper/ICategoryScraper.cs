/*
 * Defines a category-name lookup for an item id, language, item type and scraper, with a cache
 * duration in days.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Models.Common;

namespace Renvetec.Common.Scrap.Scraper
{
	public interface ICategoryScraper
	{
		int CacheDurationDays { get; set; }

		Task<string[]> GetCategories(string id, string language, Renvetec.Api.Common.ItemType itemType, Renvetec.Models.Common.ScraperName scraperName);
	}
}
