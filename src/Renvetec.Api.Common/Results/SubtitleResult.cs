/*
 * IResult describing one subtitle with four strings: Hash, Name, Path and Position. Position is a
 * string here, not a number.
 */
namespace Renvetec.Api.Common.Results
{
    public class SubtitleResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        public string Hash { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public string Position { get; set; }
    }
}
