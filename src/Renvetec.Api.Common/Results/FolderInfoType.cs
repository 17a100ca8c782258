/*
 * Kinds of folder entry in browse results, from LocalDrives (0) to Folder (5).
 */
namespace Renvetec.Api.Common.Results
{
    public enum FolderInfoType
    {
        LocalDrives,
        RenvetecShare,
        Device,
        Root,
        Share,
        Folder
    }
}
