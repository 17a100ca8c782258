/*
 * Plain settable implementation of IActor; the IMDb scraper fills only Name.
 */
using Renvetec.Common.Core;

namespace Renvetec.Plugin.IMDB
{
    public class Actor : IActor
    {
        public string Name { get; set; }

        public string Role { get; set; }

        public string Thumb { get; set; }
    }
}
