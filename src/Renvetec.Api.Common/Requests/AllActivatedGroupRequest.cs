/*
 * Request object implementing IRequest: the ApiKey and AuthKey pair plus an Id Guid and a
 * Collection string. Unset Guids stay Guid.Empty and Collection stays null.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class AllActivatedGroupRequest : IRequest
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

        public Guid Id
        {
            get;
            set;
        }

        public string Collection
        {
            get;
            set;
        }
    }
}
