/*
 * Menu names valued 0 to 10 in declared order; Videos is 0 and Explorer is 10.
 */
namespace Renvetec.Api.Common
{
    public enum MenuName
    {
        Videos,
        Abc,
        Movies,
        TVShows,
        RecentsVideo,
        Categories,
        Next,
        YourStreamer,
        MusicVideos,
        Photos,
        Explorer,
    }
}
