/*
 * IRequest with the ApiKey and AuthKey pair, a Collection string and a ButtonGuid. An unset
 * ButtonGuid arrives as Guid.Empty rather than null.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetAnimatedBackgroundInfoRequest : IRequest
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

        public string Collection
        {
            get;
            set;
        }
        #endregion

        public Guid ButtonGuid { get; set; }
    }
}
