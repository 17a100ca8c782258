using System;
using System.Linq;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Repositories
{
    public partial class ItemRepository
    {
        /// <summary>
        /// The enabled episode that follows this one in its TV show (the links of a TV show to its episodes
        /// are ordered by season * 1000 + episode); Guid.Empty when it is the last one
        /// </summary>
        public Guid GetNextEpisodeId(Item episode)
        {
            // Episodes with no TV show link return Guid.Empty.
            var current = Entities.Links.FirstOrDefault(link => link.ChildId == episode.Id && link.Type == LinkType.TVShowToEpisode);
            if (current == null)
                return Guid.Empty;

            // Only strictly greater positions count, and disabled episodes are skipped.
            return (from link in Entities.Links
                    join item in Entities.Items on link.ChildId equals item.Id
                    where link.ParentId == current.ParentId && link.Type == LinkType.TVShowToEpisode
                          && link.Position > current.Position && !item.IsDisabled
                    orderby link.Position
                    select item.Id).FirstOrDefault();
        }
    }
}
