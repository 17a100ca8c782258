/*
 * Selects one translation entry by alias, language and project, with the API and authentication
 * keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public  class GetVoteTranslateRequest: IRequest
    {
        public string Alias { get; set; }
        public string Language { get; set; }
        public string Project { get; set; }
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
    }
}
