using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Renvetec.DataAccessLayer.Repositories
{
    /// <summary>
    /// Groups of items (sagas, TV shows)
    /// </summary>
    public class GroupItemRepository : RepositoryBase
    {
        public GroupItemRepository(Repository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Is the group for adults only (not allowed for children); null when there is no such item
        /// </summary>
        public async Task<bool?> GetAdultOfGroup(Guid groupId)
        {
            // Any item with this id matches, whatever its type.
            var group = await Entities.Items.FirstOrDefaultAsync(i => i.Id == groupId);
            // The result is the negation of IsAllowedForChildren, and null only when no item has
            // that id.
            return group == null ? (bool?)null : !group.IsAllowedForChildren;
        }
    }
}
