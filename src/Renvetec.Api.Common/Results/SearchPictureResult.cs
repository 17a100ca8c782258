/*
 * IResult whose SearchEntities array holds PictureResult objects, each itself an IResult with its
 * own ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class SearchPictureResult : IResult
    {

        public PictureResult[] SearchEntities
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
