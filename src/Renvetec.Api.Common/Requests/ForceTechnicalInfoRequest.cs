/*
 * IRequest that carries a whole TechnicalInfo object for one item, located by its Collection
 * string and Id Guid, together with the ApiKey and AuthKey pair.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ForceTechnicalInfoRequest : IRequest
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

        public string Collection
        {
            get;
            set;
        }

        /// <summary>
        /// Id of the video
        /// </summary>
        public Guid Id
        {
            get;
            set;
        }

        /// <summary>
        /// Null unless the sender sets it.
        /// </summary>
        public TechnicalInfo TechnicalInfo
        {
            get;
            set;
        }

    }
}
