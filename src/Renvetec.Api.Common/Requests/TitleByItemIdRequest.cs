/*
 * IRequest naming an item by ItemId within a Collection, with a CultureName string, beside the
 * ApiKey and AuthKey pair. CultureName is null unless the sender sets it.
 */
using Renvetec.Api.Common.Requests;

namespace Renvetec.Api.Common.Requests
{
    public class TitleByItemIdRequest : IRequest
    {
        #region IRequest Members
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
        #endregion

        public string Collection { get; set; }

        public System.Guid ItemId { get; set; }

        public string CultureName
        {
            get;
            set;
        }
    }
}
