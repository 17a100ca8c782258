/*
 * IResult returning an array of SearchObject items with the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class SearchResult : IResult
    {
        public SearchObject[] Items { get; set; }

        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
