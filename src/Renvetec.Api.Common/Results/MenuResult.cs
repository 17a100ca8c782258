/*
 * IResult wrapping one Menu object together with the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class MenuResult : IResult
    {
        public Menu Menu { get; set; }

        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }

        #endregion
    }
}
