/*
 * Decides whether an item counts as allowed for children, either by its own flag or through a
 * direct child, by querying the Links and Items sets.
 */
using System.Linq;
using Renvetec.Models.Common;
using Renvetec.Models;
using System.Data.SQLite;
using Renvetec.Common;

namespace Renvetec.DataAccessLayer.Repositories
{
    /// <summary>
    /// Service used to retrieve and store item data in Renvetec database
    /// </summary>
    public partial class ItemRepository : RepositoryBase
    {
        private bool CheckIfHasAllowedItems(Item item)
        {
            // An item that is itself allowed returns true without running the query.
            if (!item.IsAllowedForChildren)
            {
                // Only children one link below this item are checked, and disabled children never
                // count.
                var cmd = from link in Entities.Links
                          where item.Id == link.ParentId
                          from i in Entities.Items
                          where link.ChildId == i.Id && i.IsAllowedForChildren && !i.IsDisabled
                          select i;
                if (!cmd.Any())
                    return false;

            }
            return true;
        }
    }
}
