using System;

namespace Renvetec.Api.Common.Requests
{
    /// <summary>
    /// Ask if a MediaInfo type need to be ask to the user or justed used
    /// </summary>
    public class CheckVideoTypeCloudRequest : IRequest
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

        /// <summary>
        /// Md5 value of the MediaInfo
        /// </summary>
        public string Hash
        {
            // The hash travels as text rather than bytes, so it is sent as whatever string the
            // caller produced.
            get;
            set;
        }
    }
}
