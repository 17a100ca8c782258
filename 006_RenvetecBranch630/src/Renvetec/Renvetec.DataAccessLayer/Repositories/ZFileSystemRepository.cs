using Renvetec.Models;
using Renvetec.Enums;
using Renvetec.Extensions;

namespace Renvetec.DataAccessLayer.Repositories
{
    public class Duplicate
    {
        public Item Item { get; set; }
        public Video Video { get; set; }
    }
}
