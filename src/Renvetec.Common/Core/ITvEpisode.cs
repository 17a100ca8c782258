/*
 * Describes one scraped TV episode, with season, episode and air date kept as strings, plus
 * directors, plot, Rating10, title, actors and an Error text.
 */
using System.Collections.Generic;

namespace Renvetec.Common.Core
{
	public interface ITvEpisode
	{
		string Picture { get; set; }

		string Season { get; set; }

		string TvShowId { get; set; }

		string Episode { get; set; }

		string Aired { get; set; }

		List<string> Directors { get; }

		string Plot { get; set; }

		decimal Rating10 { get; set; }

		string Title { get; set; }

		void AddActor(IActor actor);

		string Error { get; set; }
	}
}
