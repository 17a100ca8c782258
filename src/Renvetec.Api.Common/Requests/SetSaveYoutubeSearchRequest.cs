/*
 * IRequest pairing a ScraperId string with an array of YoutubeVideoStatus, the same element type
 * YoutubeStartSearchResult returns in its Status array.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SetSaveYoutubeSearchRequest : IRequest
    {
        #region IRequest Members

        public Guid ApiKey
        {
            get;
            set;
        }

        public Guid AuthKey
        {
            get;
            set;
        }
        #endregion

        public string ScraperId
        {
            get;
            set;
        }

        public YoutubeVideoStatus[] Status
        {
            get;
            set;
        }
    }
}
