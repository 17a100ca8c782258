/*
 * IResult returning one Button object in ButtonResult alongside the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class GetButtonResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }

        #endregion

        public Button ButtonResult
        {
            get;
            set;
        }
    }
}
