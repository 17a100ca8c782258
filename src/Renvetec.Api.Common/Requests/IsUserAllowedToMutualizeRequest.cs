/*
 * IRequest carrying only the ApiKey and AuthKey Guids, which stay Guid.Empty if unset.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class IsUserAllowedToMutualizeRequest : IRequest
    {
        public System.Guid ApiKey
        {
            get;
            set;
        }

        public System.Guid AuthKey
        {
            get;
            set;
        }
    }
}
