/*
 * IResult carrying only the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class TraductionSaveResult : IResult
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
