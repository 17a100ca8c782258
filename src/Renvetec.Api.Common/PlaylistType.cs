/*
 * Playlist kinds: a Menu playlist (0) or a TVShowSeason playlist (1).
 */
namespace Renvetec.Api.Common
{
	public enum PlaylistType
	{
		Menu,
		TVShowSeason
	}
}
