/*
 * Sends an array of MoveCategory entries for a named collection, with both keys.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class MoveCategoryRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public MoveCategory[] ListCategoryMoved { get; set; }
    }
}
