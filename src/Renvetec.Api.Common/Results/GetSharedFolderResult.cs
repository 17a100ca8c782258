/*
 * IResult returning the SharedFolders string array with the ErrorCode. The array is null until
 * assigned.
 */
namespace Renvetec.Api.Common.Results
{
    public class GetSharedFolderResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        public string[] SharedFolders
        {
            get;
            set;
        }
    }
}
