/*
 * IResult returning a string array of Filters next to the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class AllFiltersResult : IResult
    {
        public string[] Filters { get; set; }

        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
