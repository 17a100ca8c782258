/*
 * Request carrying the ApiKey and AuthKey guids, a collection and an array of MediaScasError
 * entries.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SetScasErrorRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public MediaScasError[] Errors { get; set; }
    }
}
