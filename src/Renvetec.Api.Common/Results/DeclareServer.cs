/*
 * IResult that carries nothing beyond its ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class DeclareServer : IResult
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
