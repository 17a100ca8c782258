/*
 * IResult returning the ErrorCode plus two strings, UncPath and Host, each null until assigned.
 */
namespace Renvetec.Api.Common.Results
{
    public class ShareFolderResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        public string UncPath
        {
            get;
            set;
        }

        public string Host
        {
            get;
            set;
        }
    }
}
