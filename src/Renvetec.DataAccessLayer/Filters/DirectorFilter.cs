/*
 * Keeps items that join by Id to a Videos row whose Directors value equals DirectorName. The check
 * runs as a subquery over the source query.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
    [DataContract]
    public class DirectorFilter : WhereFilterItem
    {
        [DataMember]
        public string DirectorName { get; set; }

        public override Expression<Func<Item, bool>> GetExpression(Entities entities, IQueryable<Item> source)
        {
            // Contains is the sequence operator on the selected Directors strings, so it tests for
            // whole-value equality, not for a substring.
            return g => (from m in source join k in entities.Videos on m.Id equals k.Id where m.Id == g.Id select k.Directors).Contains(DirectorName);
        }
    }
}
