/*
 * Carries a soundtrack for one button of a collection. The content travels as Base64 text, with a
 * comment, the button type and the Guids of the menus active on the caller.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class AddSoundtrackToItemRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Guid ButtonGuid { get; set; }
        public ButtonType ButtonType { get; set; }
        public string BytesInBase64 { get; set; }
        public string Comment { get; set; }
        public Guid[] CurrentActiveMenus { get; set; }
    }
}
