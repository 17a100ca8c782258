/*
 * IResult returning an integer CountMedias, zero by default, with the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class CountMediaScasErrorResult : IResult
    {
        public int CountMedias { get; set; }
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
