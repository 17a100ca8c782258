/*
 * IRequest holding only the ApiKey and AuthKey Guids, the same shape as GetImdbRegexRequest.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetYoutubeRegexRequest : IRequest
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
    }
}
