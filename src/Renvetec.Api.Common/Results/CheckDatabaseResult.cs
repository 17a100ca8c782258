/*
 * IResult carrying an ErrorCode, a MinimumClientVersion string and an array of soundtrack strings
 * in ListSoundtrackToDelete.
 */
namespace Renvetec.Api.Common.Results
{
    public class CheckDatabaseResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        public string MinimumClientVersion { get; set; }
        public string[] ListSoundtrackToDelete { get; set; }
    }
}
