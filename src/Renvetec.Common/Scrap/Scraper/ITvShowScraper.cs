/*
 * Defines a TV show scraper that searches by title or id, fetches show details, and returns
 * episode details for the given season and episode pairs in one call.
 */
using System.Threading.Tasks;
using Renvetec.Common.Core;

namespace Renvetec.Common.Scrap.Scraper
{
	public interface ITvShowScraper : IScraper
	{
		Task<SearchResultEntity[]> SearchTvShowByTitleAsync(string title, string year, string language, bool getPicture);

		Task<ITVShow> GetTvShowDetailsAsync(string id, string language);

		Task<SearchResultEntity[]> SearchTvShowByIdAsync(string id, string toLowerInvariant, bool getPicture);

		Task<ITvEpisode[]> GetTVShowEpisodeDetailsIn(string id, string language, params SeasonEpisodeNumber[] seasonEpisodeNumbers);

	}
}
