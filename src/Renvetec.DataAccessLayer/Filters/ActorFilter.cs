/*
 * Item filter: an item passes when a video sharing its Id has an Actors value equal to ActorName
 * as a whole, not as a substring.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
    public class ActorFilter : WhereFilterItem
    {
        [DataMember]
        public string ActorName { get; set; }

        public override Expression<Func<Item, bool>> GetExpression(Entities entities, IQueryable<Item> source)
        {
            // The item is found again in source by Id before the join.
            Expression<Func<Item, bool>> result = 
                g => source.Where(item => item.Id == g.Id).Join(entities.Videos, item => item.Id, video => video.Id, (item, video) => video.Actors).Contains(ActorName);

            return result;
        }
    }
}
