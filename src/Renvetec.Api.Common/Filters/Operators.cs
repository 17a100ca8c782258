/*
 * Filter operators: six comparison kinds ordered from IsLess (0) to IsGreater (5), plus Ascending
 * or Descending sort order.
 */
namespace Renvetec.Api.Common.Filters
{
    public enum Comparison
    {
        IsLess,
        IsLessOrEqual,
        IsEqual,
        IsNotEqual,
        IsGreaterOrEqual,
        IsGreater
    }

    public enum Orientation
    {
        Ascending,
        Descending
    }
}
