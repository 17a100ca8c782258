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

            bool mustSave = false;
            if (configuration == null)
            {
                configuration = new Configuration();
                mustSave = true;
            }

            if (configuration.Port == 0)
            {
                configuration.Port = 8777;
                mustSave = true;
            }

            if (configuration.DeviceId == Guid.Empty)
            {
                configuration.DeviceId = Guid.NewGuid();
                mustSave = true;
            }

            if (mustSave)
                SaveConfiguration(configuration);

            return configuration;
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
