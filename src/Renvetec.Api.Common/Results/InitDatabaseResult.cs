/*
 * IResult carrying only an ErrorCode and no data.
 */
namespace Renvetec.Api.Common.Results
{
    public class InitDatabaseResult : IResult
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
