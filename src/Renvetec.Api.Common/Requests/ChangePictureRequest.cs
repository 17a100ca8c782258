/*
 * Request to change a picture of an item in a collection, giving the PictureType. It has both a
 * Url field and a Base64 byte string field, an ApplyToChildren flag, and the guids of the
 * currently active menus.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ChangePictureRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public Guid ItemId { get; set; }
        public PictureType PictureType { get; set; }
        public string Url { get; set; }
        public string BytesInBase64 { get; set; }
        public bool ApplyToChildren { get; set; }
        public Guid[] CurrentActiveMenus { get; set; }
    }
}
