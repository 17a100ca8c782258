using Renvetec.Models.Common;

namespace Renvetec.Common.Core
{
	public interface ITVShow
	{
		string Id { get; set; }
		string EpisodeGuide { get; set; }
		string Premiered { get; set; }
		/// <summary>
		/// Rating is a string here, unlike the decimal Rating10 on IMovie and ITvEpisode.
		/// </summary>
		string Rating { get; set; }
		string Studio { get; set; }
		string Title { get; set; }

		void AddActor(IActor actor);

		string ImdbId { get; set; }
		string Language { get; set; }

		/// <summary>
        /// Indicates the scraper name of the result source
        /// </summary>
		ScraperName ScraperName { get; set; }
	}
}
