/*
 * IRequest wrapping one StatNasLog object from the NAS namespace alongside the ApiKey and AuthKey
 * pair. The log is null until the sender assigns it.
 */
using System;
using Renvetec.Api.Common.NAS;
using Renvetec.Api.Common.Requests;

namespace Renvetec.Api.Common.Requests
{
    public class RegisterNewStatNasRequest : IRequest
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

        public StatNasLog StatNasLog
        {
            get;
            set;
        }
    }
}
