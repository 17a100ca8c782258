/*
 * IResult whose only member is the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class ScanMediasResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
