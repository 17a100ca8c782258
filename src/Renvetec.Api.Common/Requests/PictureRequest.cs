/*
 * Request for a picture of a collection, identified by hash, along with the integer Width and
 * Height wanted.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class PictureRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public string Hash { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
