/*
 * Builds a filter that keeps items whose matching video's Rating100 compares against a fixed
 * number in the chosen way. GetExpression returns an expression tree, so the lookup into
 * entities.Videos stays part of the query rather than running as a separate call per item.
 */
#region Using Statements

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;

#endregion

namespace Renvetec.DataAccessLayer.Filters
{
    [DataContract]
    public class RatingFilter : WhereFilterItem
    {
        #region Public properties

        [DataMember]
        public Comparison Comparison { get; set; }

        /// <summary>
        /// Compared directly with Rating100; for example, IsGreaterOrEqual with Value 80 keeps
        /// items whose video has Rating100 of 80 or more.
        /// </summary>
        [DataMember]
        public int Value { get; set; }

        #endregion

        #region WhereFilterItem

        public override Expression<Func<Item, bool>> GetExpression(Entities entities, IQueryable<Item> source)
        {
            switch (Comparison)
            {
                case Comparison.IsEqual:
                    // The video is found by sharing the item's Id; if none matches, FirstOrDefault
                    // yields the default value of Rating100's type, and that default is what gets
                    // compared.
                    return item => entities.Videos.Where(video => video.Id == item.Id).Select(video => video.Rating100).FirstOrDefault() == Value;
                case Comparison.IsNotEqual:
                    return item => entities.Videos.Where(video => video.Id == item.Id).Select(video => video.Rating100).FirstOrDefault() != Value;
                case Comparison.IsGreater:
                    return item => entities.Videos.Where(video => video.Id == item.Id).Select(video => video.Rating100).FirstOrDefault() > Value;
                case Comparison.IsGreaterOrEqual:
                    return item => entities.Videos.Where(video => video.Id == item.Id).Select(video => video.Rating100).FirstOrDefault() >= Value;
                case Comparison.IsLess:
                    return item => entities.Videos.Where(video => video.Id == item.Id).Select(video => video.Rating100).FirstOrDefault() < Value;
                case Comparison.IsLessOrEqual:
                    return item => entities.Videos.Where(video => video.Id == item.Id).Select(video => video.Rating100).FirstOrDefault() <= Value;
            }
            // Any Comparison value not handled above yields a predicate that rejects every item.
            return g => false;
        }

        #endregion
    }
}
