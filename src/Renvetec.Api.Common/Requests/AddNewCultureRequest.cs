/*
 * Asks to add one language to a named project, with both the API and authentication keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class AddNewCultureRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Project { get; set; }
        public string Language { get; set; }
    }
}
