/*
 * Declares two types. The first is an IResult with separate Pictures and Fanarts arrays; the
 * second is the element type RenvetecDbPicture, holding a Hash string, culture names and a float
 * Rating.
 */
namespace Renvetec.Api.Common.Results
{
    public class RenvetecDbPictureResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }

        #endregion

        public RenvetecDbPicture[] Pictures { get; set; }

        public RenvetecDbPicture[] Fanarts { get; set; }
    }

    public class RenvetecDbPicture
    {
        public string Hash { get; set; }

        public string[] CulturesName { get; set; }

        public float Rating { get; set; }
    }
}
