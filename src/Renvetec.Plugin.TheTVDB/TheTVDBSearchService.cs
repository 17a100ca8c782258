/*
 * Plain data holders with no logic of their own: PictureResult implements IPictureResult and is
 * filled by TvdbImageResult.toPictureResult in this document, while TheTVDBInfo is a set of four
 * public string fields.
 */
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using System;
using System.Web;
using Renvetec.Common;
using Renvetec.Common.Core;
using Renvetec.Common.Scrap;

namespace Renvetec.Plugin.TheTVDB
{
    public class PictureResult : IPictureResult
    {
        public PictureType PictureType { get; set; }
        public int Season { get; set; }
        /// <summary>
        /// toPictureResult never sets this, so pictures built there keep it null.
        /// </summary>
        public int? Episode { get; set; }
        public string Uri { get; set; }
        public string PreviewUri { get; set; }
        /// <summary>
        /// toPictureResult puts a one-element array here holding TvdbImageResult.Language, and that
        /// element may be null.
        /// </summary>
        public string[] CulturesName { get; set; }
        public int ScraperPriority { get; set; }
        public float Rating { get; set; }
    }

    public class TheTVDBInfo
    {
        public string FirstAired;
        public string Id;
        public string Language;
        public string Name;
    }
}
