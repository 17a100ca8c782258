/*
 * Group kinds with fixed values, from TVShow (0) through Playlist (4).
 */
namespace Renvetec.Api.Common
{
    public enum GroupType
    {
        TVShow = 0,
        TVShowSeason = 1,
        CustomGroup = 2,
        Album = 3,
        Playlist = 4
    }
}
