/*
 * Defines a movie scraper that searches by title or id and fetches full details, with a settable
 * cache duration in days.
 */
using System.Threading.Tasks;
using Renvetec.Common.Core;

namespace Renvetec.Common.Scrap.Scraper
{
	public interface IMovieScraper : IScraper
	{
		int CacheDurationDays { get; set; }

		Task<SearchResultEntity[]> SearchMovieByTitleAsync(string title, string year, string language, bool includeAdult);

		Task<IMovie> GetMovieDetailsAsync(string id, string language);

		Task<SearchResultEntity[]> SearchByIdAsync(string id, string language);
	}
}
