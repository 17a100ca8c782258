/*
 * Request carrying the ApiKey and AuthKey guids, a collection and an item guid. It holds two
 * SeenState values, State and SeenState, a Recursive flag and the active menu guids.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class SetSeenStateRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Guid ItemId { get; set; }
        public SeenState State { get; set; }
        public SeenState SeenState { get; set; }
        public bool Recursive { get; set; }
        public Guid[] CurrentActiveMenus { get; set; }
    }
}
