/*
 * IResult returning an array of YoutubeTrailerResult from the Youtube namespace with the
 * ErrorCode.
 */
using Renvetec.Api.Common.Youtube;

namespace Renvetec.Api.Common.Results
{
    public class TrailersResult : IResult
    {
        public YoutubeTrailerResult[] YoutubeTrailers { get; set; }
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
