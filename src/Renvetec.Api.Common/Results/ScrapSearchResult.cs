/*
 * IResult returning an array of SearchEntity objects with the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class ScrapSearchResult : IResult
    {
        public SearchEntity[] SearchEntities { get; set; }

        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
