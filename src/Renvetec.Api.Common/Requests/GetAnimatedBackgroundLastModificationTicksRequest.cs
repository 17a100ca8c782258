/*
 * IRequest adding an AnimatedBackgroundScraperId string to the ApiKey and AuthKey pair. No
 * Collection or button is part of this request.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetAnimatedBackgroundLastModificationTicksRequest : IRequest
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

        public string AnimatedBackgroundScraperId
        {
            get;
            set;
        }
    }
}
