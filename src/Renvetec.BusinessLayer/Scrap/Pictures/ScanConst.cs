namespace Renvetec.BusinessLayer.Scrap.Pictures
{
    /// <summary>
    /// The extensions (lower case, with the dot) of the video files that a scan considers as medias
    /// </summary>
    public static class ScanConst
    {
        /// <summary>
        /// Kept lower case with the dot, because callers lower Path.GetExtension output before
        /// matching.
        /// </summary>
        public static readonly string[] MediaSearchPattern =
        {
            ".avi", ".divx", ".flv", ".iso", ".m2ts", ".m4v", ".mk3d", ".mkv", ".mov", ".mp4", ".mpeg", ".mpg",
            ".ogm", ".ts", ".vob", ".webm", ".wmv"
        };
    }
}
