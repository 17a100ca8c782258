using System;

namespace Renvetec.BusinessLayer.Configuration
{
    /// <summary>
    /// Stored as XML in the configuration file. Empty fields are given defaults and saved when
    /// ConfigurationManager loads it.
    /// </summary>
    public class Configuration
    {
        public int Port { get; set; }
        public Guid DeviceId { get; set; }

        #region Hosts of the outside servers
        /// <summary>Host names of the cloud servers, formatted with the major and minor version (and the server number)</summary>
        public string CloudServerHostFormat { get; set; }
        /// <summary>
        /// Format with two placeholders, given to CloudServerAttributionHelper next to the newer
        /// one.
        /// </summary>
        public string OldCloudServerHostFormat { get; set; }
        public string CloudVersionUrl { get; set; }
        public string SharingApiUrl { get; set; }
        public string PictureCdnUrl { get; set; }
        public string DownloadsUrl { get; set; }
        public string TmdbApiUrl { get; set; }
        public string TmdbApiKey { get; set; }
        public string TmdbImageUrl { get; set; }
        public string ImdbUrl { get; set; }
        #endregion
    }
}
