/*
 * IResult returning a single string, Result, alongside the ErrorCode rather than an array.
 */
namespace Renvetec.Api.Common.Results
{
    public class MenuFiltersResult : IResult
    {

        public string Result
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
