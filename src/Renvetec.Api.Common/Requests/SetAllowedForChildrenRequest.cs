/*
 * Sets the AllowedForChildren flag for one item in a collection; the flag is false unless set, and
 * the Guids of the active menus travel alongside.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SetAllowedForChildrenRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public Guid ItemId { get; set; }
        public bool AllowedForChildren { get; set; }
        public string Collection { get; set; }
        public Guid[] CurrentActiveMenus { get; set; }
    }
}
