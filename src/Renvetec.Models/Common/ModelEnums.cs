namespace Renvetec.Models.Common
{
    // Enums stored in the collection databases. Their integer values are the ones the SQL of the migrations
    // and of the repositories writes (item type 1 = movie, 5 = group, link type 2 = TV show to season...),
    // the same as the Renvetec.Api.Common enums, so that the two convert by value and by name.

    public enum ItemType
    {
        Movie = 1,
        TVShow = 2,
        TVShowSeason = 3,
        TVShowEpisode = 4,
        CustomGroup = 5,
        Custom = 6,
        /// <summary>
        /// 7 is not used. These values are stored, so no member may be renumbered.
        /// </summary>
        Playlist = 8,
        Unknown = 9,
        // Kinds of other Renvetec products that the shared code names; no item of this server has them
        Channel = 10,
        /// <summary>
        /// Counting goes on from 10: Clip = 11 through Person = 20.
        /// </summary>
        Clip,
        Media,
        List,
        Collection,
        Special,
        Documentary,
        MovieEpisode,
        Game,
        Music,
        Person
    }

    public enum LinkType
    {
        /// <summary>
        /// Implicit values from 0: GroupToItem = 0, TVShowToSeason = 2. Inserting a member shifts
        /// every stored value after it.
        /// </summary>
        GroupToItem,
        SeasonToEpisode,
        TVShowToSeason,
        TVShowToEpisode,
        // Links of other Renvetec products that the shared code names
        Favorite,
        ChannelChild,
        Album2Media,
        SpecialItem2Media
    }

    public enum SeenState
    {
        Stateless,
        Seen,
        Ongoing,
        Unseen
    }

    public enum ScraperName
    {
        Unknown,
        Tmdb,
        Imdb,
        TheTvdb,
        ZMediaDb,
        ZPictureDb,
        Renvetec
    }

    public enum CategoryType
    {
        Video,
        TvShow,
        Custom
    }

    public enum FolderType
    {
        Movie = 0,
        TVShow = 1,
        Custom = 2
    }

    public enum ModuleActionType
    {
        None,
        ModuleFromCategory,
        Files,
        Music,
        Trinnov,
        Activation
    }

    /// <summary>
    /// Edition of an item (Renvetec.Api.Common.AdditionalItemType by value). UnhandledValue: not analysed yet,
    /// Default: the plain edition (items created before this column existed).
    /// </summary>
    public enum AdditionalItemType
    {
        UnhandledValue = -1,
        Default = -2
    }
}
