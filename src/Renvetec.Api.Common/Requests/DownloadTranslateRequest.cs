/*
 * Asks for the translations of one language, with both keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public  class DownloadTranslateRequest : IRequest
    {
        public string Language { get; set; }
        public Guid AuthKey { get; set; }
        public Guid ApiKey { get; set; }
    }
}
