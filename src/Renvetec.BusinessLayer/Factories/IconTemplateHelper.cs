/*
 * Holds resource path constants for main menu and category icons and their back buttons, each a
 * path under component/Themes.
 */
namespace Renvetec.BusinessLayer.Factories
{
    public static class IconTemplateHelper
    {
        public const string VideoAbcIcon = "component/Themes/MainMenu/ABC";
        public const string VideoMovieIcon = "component/Themes/MainMenu/Movies";
        public const string VideoTVShowIcon = "component/Themes/MainMenu/TVShow";
        public const string VideoRecentIcon = "component/Themes/MainMenu/Recent";
        public const string VideoCategoryIcon = "component/Themes/MainMenu/Categories";
        public const string VideoBack = "component/Themes/MainMenu/Back";
        public const string VideoBackRollOver = "component/Themes/MainMenu/BackRollOver";
        public const string AbcBack = "component/Themes/Categories/Back";
        public const string AbcBackRollOver = "component/Themes/Categories/BackRollOver";
        /// <summary>
        /// MediaVideoIcon, MediaBack and MediaBackRollOver repeat the strings of VideoMovieIcon,
        /// VideoBack and VideoBackRollOver, so changing one leaves its twin unchanged. As const
        /// values they are copied into calling assemblies, which must be recompiled to see a
        /// change.
        /// </summary>
        public const string MediaVideoIcon = "component/Themes/MainMenu/Movies";
        public const string MediaBack = "component/Themes/MainMenu/Back";
        public const string MediaBackRollOver = "component/Themes/MainMenu/BackRollOver";

    }
}
