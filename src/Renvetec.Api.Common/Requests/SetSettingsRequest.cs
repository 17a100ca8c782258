/*
 * Request carrying the ApiKey and AuthKey guids, a collection name and one Settings object.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SetSettingsRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Settings Settings { get; set; }
    }
}
