/*
 * IResult describing one picture: its PictureType, Season and Episode, Uri and PreviewUri, the
 * ScraperName source, culture names, a ScraperPriority and a float Rating.
 */
using System;

namespace Renvetec.Api.Common.Results
{
    public class PictureResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        public PictureType PictureType{ get; set;}

        public int Season { get; set; }

        /// <summary>
        /// Nullable, unlike Season, which is zero when unset.
        /// </summary>
        public int? Episode { get; set; }

        public string Uri { get; set; }

        public string PreviewUri { get; set; }

        public ScraperName PictureSource { get; set; }

        public string[] CulturesName { get; set; }

        public int ScraperPriority { get; set; }

        public float Rating { get; set; }
    }
}
