/*
 * Pairs one Item with one Video for a search result.
 */
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.DataAccessObjects
{
    public class ResultSearchDb
    {
        public Item Item { get; set; }
        public Video Video { get; set; }
    }
}
