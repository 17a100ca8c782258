/*
 * IResult returning two string arrays, Traductions and Languages, with the ErrorCode. Nothing here
 * ties their lengths together.
 */
namespace Renvetec.Api.Common.Results
{
    public class TraductionOperationResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        public string[] Traductions { get; set; }

        public string[] Languages { get; set; }
    }
}
