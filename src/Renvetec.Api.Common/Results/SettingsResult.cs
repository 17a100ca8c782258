/*
 * IResult wrapping one Settings object together with the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class SettingsResult : IResult
    {
        public Settings Settings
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
