/*
 * Menu codes valued 0 to 17 in declared order; inserting a member shifts every later value, for
 * example RestoreBackAndShowButtons from 17.
 */
namespace Renvetec.Api.Common
{
    public enum MenuCode
    {
        Videos,
        Abc,
        AbcMovies,
        Movies,
        RecentsVideo,
        TVShows,
        TVShow,
        TVShowSeason,
        SearchRoot,
        Search,
        Categories,
        CustomGroup,
        YoutubeSearch,
        MenuBonus,
        YourStreamer,
        MireVideo,
        Trinnov,
        RestoreBackAndShowButtons,
    }
}
