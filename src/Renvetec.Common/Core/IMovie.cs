/*
 * Describes scraped movie data: id, language, title, release date, runtime, Rating10, plot, poster
 * path and source scraper. Actors and Directors have getters only, and actors are added through
 * AddActor or AddRangeActor.
 */
using System;
using System.Collections.Generic;
using Renvetec.Models.Common;

namespace Renvetec.Common.Core
{
	public interface IMovie
	{
		string Id { get; set; }

		string Language { get; set; }

		string Title { get; set; }

		DateTime? ReleaseDate { get; set; }

		string Runtime { get; set; }

		decimal Rating10 { get; set; }

		string Plot { get; set; }

		List<IActor> Actors { get; }

		List<string> Directors { get; }

		string PosterPath { get; set; }


		void AddActor(IActor actor);

		void AddRangeActor(IEnumerable<IActor> actors);


		ScraperName ScraperName { get; set; }
	}
}
