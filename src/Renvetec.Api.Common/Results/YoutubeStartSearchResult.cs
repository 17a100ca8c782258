/*
 * IResult returning a YoutubeVideoStatus array, the element type SetSaveYoutubeSearchRequest sends
 * in its own Status.
 */
using Renvetec.Api.Common.Requests;

namespace Renvetec.Api.Common.Results
{
    public class YoutubeStartSearchResult : IResult
    {
        public YoutubeVideoStatus[] Status { get; set; }
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
