/*
 * Identifies a button within a collection and passes the Guids of the menus active on the caller.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetUpdatedSoundtrackRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Guid ButtonGuid { get; set; }
        public Guid[] CurrentActiveMenus { get; set; }
    }
}
