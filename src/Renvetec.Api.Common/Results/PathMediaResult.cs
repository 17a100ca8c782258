/*
 * IResult returning one Path string with the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class PathMediaResult : IResult
    {
        public string Path {get;set;}

        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
