/*
 * IResult pairing a Collection string with an Alias.
 */
namespace Renvetec.Api.Common.Results
{
    public class CollectionInfo : IResult
    {
        public string Collection { get; set; }

        public string Alias { get; set; }

        /// <summary>
        /// Returns Alias only, so display code shows the alias, and nothing when Alias is null.
        /// </summary>
        public override string ToString()
        {
            return Alias;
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
