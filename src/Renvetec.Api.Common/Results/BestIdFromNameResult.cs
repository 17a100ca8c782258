/*
 * Same shape as BestIdFromHashResult: an ErrorCode and a string Id.
 */
namespace Renvetec.Api.Common.Results
{
    public class BestIdFromNameResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        public string Id { get; set; }
    }
}
