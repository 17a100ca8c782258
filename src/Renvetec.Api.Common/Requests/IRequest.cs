/*
 * Contract for requests: each one carries an ApiKey and an AuthKey as Guids.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public interface IRequest
    {
        Guid ApiKey { get; set; }
        Guid AuthKey { get; set; }
    }
}
