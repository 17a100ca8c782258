/*
 * Renames one category and changes its icon; the category is identified by Guid within a named
 * collection, and both new values travel as strings.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class EditCategoryRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Guid CategoryId { get; set; }
        public string NewCategoryName { get; set; }
        public string NewCategoryIcon { get; set; }
    }
}
