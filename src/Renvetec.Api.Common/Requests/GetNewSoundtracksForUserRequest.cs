/*
 * Passes its date limit as a tick count written in a string rather than held in a number.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetNewSoundtracksForUserRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string LimitDateInTicks { get; set; }
    }
}
