/*
 * IResult returning an array of FolderInfo, whose entries compare equal by Name, DisplayName and
 * Path.
 */
namespace Renvetec.Api.Common.Results
{
    public class FoldersResult : IResult
    {

        public FolderInfo[] Folders
        {
            get;
            set;
        }

        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
