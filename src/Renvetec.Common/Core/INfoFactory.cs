/*
 * Defines creation of empty actor, movie, TV show and episode objects.
 */
namespace Renvetec.Common.Core
{
	public interface INfoFactory
	{
		IActor CreateActor(string name);

		IMovie CreateMovie();

		ITVShow CreateTVShow();

		ITvEpisode CreateEpisode();
	}
}
