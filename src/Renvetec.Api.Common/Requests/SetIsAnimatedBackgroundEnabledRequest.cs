/*
 * IRequest naming an item by ItemId within a Collection and giving the EnableAnimatedBackground
 * flag. Because a bool defaults to false, an omitted flag arrives as false.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SetIsAnimatedBackgroundEnabledRequest : IRequest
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

        public Guid ItemId
        {
            get;
            set;
        }

        public bool EnableAnimatedBackground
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
