/*
 * IResult holding only the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class TraductionNewAliasResult : IResult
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
