using System;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer
{
    /// <summary>
    /// This class return when user ask for somthing like "latest movie" we will return only one movie not all 
    /// </summary>
    public class PicturePerfect
    {
        ///<summary>
        /// Background image hash
        ///</summary>
        public string BackgroundHash;

        ///<summary>
        /// Poster image hash
        ///</summary>
        public string PosterHash;

        ///<summary>
        /// Date of item
        ///</summary>
        public DateTime Date;

        /// <summary>
        /// The item to advise when making the query of "latest movie"
        /// </summary>
        public ItemType Item;
    }
}
