/*
 * Sends an array of TranslateVoteInfo entries for one project and one language, with both keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SetTranslateRequest : IRequest
    {
        public Guid AuthKey { get; set; }
        public Guid ApiKey { get; set; }
        public TranslateVoteInfo[] TranslateVoteInfos { get; set; }
        public string Language { get; set; }
        public string Project { get; set; }
    }

}
