/*
 * Holds an Item together with a Video as one settable pair.
 */
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Repositories
{
    public class Duplicate
    {
        public Item Item { get; set; }
        public Video Video { get; set; }
    }
}
