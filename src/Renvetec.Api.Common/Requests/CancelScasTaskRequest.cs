/*
 * Implements IRequest with the ApiKey and AuthKey pair. Its only extra field is the Collection
 * string, which is null until set.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class CancelScasTaskRequest : IRequest
    {

        public string Collection { get; set; }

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

    }
}
