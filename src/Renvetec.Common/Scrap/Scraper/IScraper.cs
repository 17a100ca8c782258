/*
 * Defines the scraper name that every scraper exposes.
 */
using Renvetec.Models.Common;

namespace Renvetec.Common.Scrap.Scraper
{
	public interface IScraper
	{
		ScraperName Name { get; }
	}
}
