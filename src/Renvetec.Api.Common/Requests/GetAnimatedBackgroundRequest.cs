/*
 * IRequest combining the ApiKey and AuthKey pair with three locators: a Collection string, a
 * ButtonGuid and an AnimatedBackgroundId string. The Guid defaults to Guid.Empty and the strings
 * to null.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetAnimatedBackgroundRequest : IRequest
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

        public Guid ButtonGuid
        {
            get;
            set;
        }

        public string AnimatedBackgroundId
        {
            get;
            set;
        }
    }
}
