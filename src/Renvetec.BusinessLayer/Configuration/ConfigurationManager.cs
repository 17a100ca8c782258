/*
 * Keeps one application-wide configuration, read from the XML file at
 * UserPaths.RenvetecConfiguration the first time the Configuration property is used.
 * LoadConfiguration deserializes the file if it exists, fills each missing setting with a built-in
 * default, and writes the file back only when something was filled. A first run therefore creates
 * the file, and later complete files are left untouched. The instance is cached in a static field,
 * and the public SaveConfiguration writes that cached instance, loading it first if nothing has
 * read it yet.
 */
using System;
using System.IO;
using Renvetec.Framework;

namespace Renvetec.BusinessLayer.Configuration
{
    public static class ConfigurationManager
    {
        #region Fields      
        private static Configuration _configuration;
        #endregion

        #region Properties
        public static Configuration Configuration
        {
            get
            {
                // The field is filled on first access and reused afterwards; calling
                // LoadConfiguration directly returns a new object without replacing this cache.
                if (_configuration == null)
                {
                    _configuration = LoadConfiguration();
                }
                return _configuration;
            }
        }
        #endregion

        #region Load configuration
        public static Configuration LoadConfiguration()
        {
            Configuration configuration = null;
            if (File.Exists(UserPaths.RenvetecConfiguration))
            {
                var oldXml = File.ReadAllText(UserPaths.RenvetecConfiguration);
                XmlHelper.Deserialize<Configuration>(oldXml);

                configuration = XmlHelper.Deserialize<Configuration>(oldXml);
            }

            // Records whether any default was applied, so the file is written once at the end
            // rather than once per setting.
            bool mustSave = false;
            if (configuration == null)
            {
                configuration = new Configuration();
                mustSave = true;
            }

            // Zero means no port was stored, so 8777 is used.
            if (configuration.Port == 0)
            {
                configuration.Port = 8777;
                mustSave = true;
            }

            // A device id is generated only when none is stored; saving it keeps the same id on
            // later runs.
            if (configuration.DeviceId == Guid.Empty)
            {
                configuration.DeviceId = Guid.NewGuid();
                mustSave = true;
            }

            mustSave |= SetDefault(() => configuration.CloudServerHostFormat, v => configuration.CloudServerHostFormat = v, "media-server-{0}-{1}-{2}.cloud.example");
            mustSave |= SetDefault(() => configuration.OldCloudServerHostFormat, v => configuration.OldCloudServerHostFormat = v, "media-server-{0}-{1}.cloud.example");
            mustSave |= SetDefault(() => configuration.CloudVersionUrl, v => configuration.CloudVersionUrl = v, "http://cloud-storage.example/download/cloud-version.txt");
            mustSave |= SetDefault(() => configuration.SharingApiUrl, v => configuration.SharingApiUrl = v, "http://media-cloud.example/api/1.1/json/YOUR_APP_ID/");
            mustSave |= SetDefault(() => configuration.PictureCdnUrl, v => configuration.PictureCdnUrl = v, "http://cdn.media-library.example/pictures/");
            mustSave |= SetDefault(() => configuration.DownloadsUrl, v => configuration.DownloadsUrl = v, "https://downloads.example/download/");
            mustSave |= SetDefault(() => configuration.TmdbApiUrl, v => configuration.TmdbApiUrl = v, "https://api.themoviedb.org/3/");
            mustSave |= SetDefault(() => configuration.TmdbImageUrl, v => configuration.TmdbImageUrl = v, "http://image.tmdb.org/t/p/");
            mustSave |= SetDefault(() => configuration.ImdbUrl, v => configuration.ImdbUrl = v, "https://www.imdb.com/");

            if (mustSave)
                SaveConfiguration(configuration);

            return configuration;
        }
        /// <summary>
        /// Returns true only when it wrote the default, treating null and empty alike as missing; a
        /// non-empty value is kept even if it is only whitespace.
        /// </summary>
        private static bool SetDefault(Func<string> get, Action<string> set, string defaultValue)
        {
            if (!string.IsNullOrEmpty(get()))
                return false;
            set(defaultValue);
            return true;
        }
        #endregion

        #region Save configuration
        private static void SaveConfiguration(Configuration configuration)
        {
            var xml = XmlHelper.Serialize(configuration);
            File.WriteAllText(UserPaths.RenvetecConfiguration, xml);
        }
        #endregion

        #region Save Renvetec configuration

        /// <summary>
        /// Save Renvetec configuration file.
        /// </summary>
        public static void SaveConfiguration()
        {
            SaveConfiguration(Configuration);
        }
        #endregion
    }
}
