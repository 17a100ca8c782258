/*
 * Menu request carrying the ApiKey and AuthKey guids, a collection, a MenuType, and the ById,
 * ByName and LetterName criteria. Start and Take are integers that give the window of entries.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class MenuRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public MenuType Type { get; set; }
        public Guid ById { get; set; }
        public string ByName { get; set; }
        public string LetterName { get; set; }
        public int Start { get; set; }
        public int Take { get; set; }
    }
}
