/*
 * IResult with only the ErrorCode property and no payload.
 */
namespace Renvetec.Api.Common.Results
{
    public class RemoveMediasResult : IResult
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
