using Renvetec.Api.Common.Requests;

namespace Renvetec.Api.Common.Results
{
    /// <summary>
    /// IResult returning an array of PictureHash entries in Pictures alongside the ErrorCode.
    /// </summary>
    public class PicturesHashResult : IResult
    {
        public PictureHash[]  Pictures { get; set; }
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
