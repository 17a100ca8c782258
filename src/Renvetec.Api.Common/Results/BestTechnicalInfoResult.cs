/*
 * IResult returning an ErrorCode with one TechnicalInfo object, null when not set.
 */
namespace Renvetec.Api.Common.Results
{
    public class BestTechnicalInfoResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        public TechnicalInfo TechnicalInfo { get; set; }
    }
}
