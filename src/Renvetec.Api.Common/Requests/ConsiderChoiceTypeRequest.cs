/*
 * IRequest with the ApiKey and AuthKey pair, a Hash string, an AutoScan flag defaulting to false,
 * and mediaType, which holds the enum's zero value until set.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ConsiderChoiceTypeRequest : IRequest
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

        public bool AutoScan { get; set; }

        public string Hash { get; set; }

        public MediaType mediaType { get; set; }
    }
}
