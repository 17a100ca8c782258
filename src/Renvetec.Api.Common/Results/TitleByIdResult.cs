/*
 * IResult pairing the ErrorCode with a single Title string.
 */
namespace Renvetec.Api.Common.Results
{
    public class TitleByIdResult : IResult
    {
        public ErrorCode ErrorCode
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }
    }
}
