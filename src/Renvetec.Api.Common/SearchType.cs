/*
 * Search kinds starting at All = 1, so TvShowEpisode is 8 and 0 is unnamed.
 */
namespace Renvetec.Api.Common
{
	public enum SearchType
	{
		All = 1,
		Actors,
		Directors,
		Albums,
		Playlists,
		TvShow,
		Movie,
		TvShowEpisode
	}
}
