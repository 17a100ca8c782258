/*
 * Minimal IResult holding only the ErrorCode property.
 */
namespace Renvetec.Api.Common.Results
{
    public class ErrorCodeResult : IResult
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
