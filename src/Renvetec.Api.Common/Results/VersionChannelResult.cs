/*
 * IResult returning one VersionChannel value in Channel with the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class VersionChannelResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        public VersionChannel Channel { get; set; }
    }
}
