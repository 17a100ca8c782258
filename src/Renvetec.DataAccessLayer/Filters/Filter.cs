/*
 * Abstract base for the serializable query filters, with static helpers that turn a filter array
 * into JSON and back through ServiceStack's ToJson and FromJson extensions. Filter<T> adds a type
 * parameter and no members.
 */
using System.Runtime.Serialization;
using ServiceStack;

namespace Renvetec.DataAccessLayer.Filters
{
    /// <summary>
    /// The KnownType list names the concrete filters a DataContract serializer may meet where the
    /// abstract Filter is declared. A subclass left off this list cannot be resolved through the
    /// base type.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ActorFilter))]
    [KnownType(typeof(DirectorFilter))]
    [KnownType(typeof(IsInCategoryFilter))]
    [KnownType(typeof(IsInGroupFilter))]
    [KnownType(typeof(IsRecentFilter))]
    [KnownType(typeof(IsEnabledFilter))]
    [KnownType(typeof(IsForChildrenFilter))]
    [KnownType(typeof(LimitFilterItem))]
    [KnownType(typeof(OrderByGroupeCreation))]
    [KnownType(typeof(OrderByGroupeModification))]
    [KnownType(typeof(OrderByGroupeTitle))]
    [KnownType(typeof(OrderByPersonName))]
    [KnownType(typeof(OrderByCategoryPosition))]
    [KnownType(typeof(OrderByFilterRating))]
    [KnownType(typeof(ParentalFilter))]
    [KnownType(typeof(ParentalFilterForNextView))]
    [KnownType(typeof(RatingFilter))]
    [KnownType(typeof(StartWithFilter))]
    [KnownType(typeof(StartWithNotLetterFilter))]
    [KnownType(typeof(StartWithFirstLetterFilter))]
    [KnownType(typeof(ItemTypeFilter))]
    [KnownType(typeof(CategoryTypeFilter))]
    [KnownType(typeof(CategoryDisabledFilter))]
    [KnownType(typeof(SeenStateFilter))]
    [KnownType(typeof(IsVideoInCategoryFilter))]
    [KnownType(typeof(ItemIdFilter))]
    [KnownType(typeof(ItemFromNextViewTypeFilter))]
    [KnownType(typeof(IsDeleteFromNext))]
    public abstract class Filter
    {
        /// <summary>
        /// Pairs with Deserialize, which reads the same text back as Filter[].
        /// </summary>
        public static string Serialize(Filter[] filters)
        {
            return filters.ToJson();
        }

        /// <summary>
        /// The target element type is abstract, so the JSON must carry enough type information to
        /// pick each concrete subclass.
        /// </summary>
        public static Filter[] Deserialize(string json)
        {
            return json.FromJson<Filter[]>();
        }
    }

    [DataContract]
    public abstract class Filter<T> : Filter
    {
    }
}
