/*
 * IRequest naming one item by its ItemId Guid and ItemType within a Collection string, beside the
 * ApiKey and AuthKey pair. An unset ItemType holds the enum's zero value.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetIdsFromItemIdRequest : IRequest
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

        public Guid ItemId
        {
            get;
            set;
        }

        public ItemType ItemType
        {
            get;
            set;
        }
    }
}
