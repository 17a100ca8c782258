/*
 * Lists the menus whose pictures a collection should preload, as an array of
 * MenuToPreloadPicturesFrom entries, with both keys.
 */
using System;
using Renvetec.Api.Common.Containers;

namespace Renvetec.Api.Common.Requests
{
    public class FirstPagesPicturesRequest : IRequest
    {
        public Guid ApiKey { get; set; }
        public Guid AuthKey { get; set; }
        public string Collection { get; set; }
        public MenuToPreloadPicturesFrom[] MenuToPreloadPicturesFrom { get; set; }
    }
}
