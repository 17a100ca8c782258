/*
 * Plain class, not an IRequest, carrying only an ApiKey and a UserID Guid.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class CancelMailChangeRequest
    {
        public Guid ApiKey
        {
            get;
            set;
        }

        public Guid UserID
        {
            get;
            set;
        }
    }
}
