/*
 * IResult wrapping one Media object, exposed as MediaInfo, with the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class MediaResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        public Media MediaInfo
        {
            get;
            set;
        }
    }
}
