/*
 * IResult with nothing but the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class SetSettingsResult : IResult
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
