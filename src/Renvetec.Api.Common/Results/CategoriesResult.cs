/*
 * IResult returning an array of Category objects in ListOfCategories plus an ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class CategoriesResult : IResult
    {
        public Category[] ListOfCategories
        {
            get;
            set;
        }

        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
