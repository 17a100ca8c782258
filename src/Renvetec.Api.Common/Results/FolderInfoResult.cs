/*
 * IResult wrapping one RenvetecInfo object, null unless set, together with the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class FolderInfoResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        public RenvetecInfo RenvetecInfo
        {
            get;
            set;
        }
    }
}
