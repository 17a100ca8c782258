namespace Renvetec.Api.Common
{
    public enum ItemType
    {
        Movie = 1,
        TVShow = 2,
        TVShowSeason = 3,
        TVShowEpisode = 4,
        CustomGroup = 5,
        Custom = 6,
        Playlist = 8,
        Unknown = 9,
        // Kinds of other Renvetec products that the shared code names; no item of this server has them
        Photo = 10,
        /// <summary>
        /// These continue from Photo, with MediaFile at 11 through Music at 15.
        /// </summary>
        MediaFile,
        File,
        Folder,
        VideoYouTube,
        Music
    }
}
