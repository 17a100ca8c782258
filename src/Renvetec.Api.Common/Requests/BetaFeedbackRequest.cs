/*
 * Sends beta feedback as three independent flags. Nothing in the type stops more than one of them
 * being true.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class BetaFeedbackRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public bool NotNow { get; set; }
        public bool Report { get; set; }
        public bool AllClear { get; set; }
    }
}
