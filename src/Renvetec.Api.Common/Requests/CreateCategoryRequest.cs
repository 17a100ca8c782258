/*
 * Creates a category in a named collection, giving its name and an icon hash, with both keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class CreateCategoryRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public string NameCategory { get; set; }
        public string IconHashCategory { get; set; }
    }
}
