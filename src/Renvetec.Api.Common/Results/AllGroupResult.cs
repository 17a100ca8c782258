/*
 * IResult returning an array of Group objects in ListGroup together with an ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class AllGroupResult : IResult
    {
        public Group[] ListGroup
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
