/*
 * Adapts ConfigurationMethods to a string key-value interface by storing each configuration as
 * UTF-8 bytes under a Guid key and namespace, so text saved here decodes back unchanged in
 * GetConfiguration.
 */
using System;
using System.Text;
using Alrora.Core;

namespace Alrora.DataLayer
{
    public class KeyValueStorageProvider : IKeyValueStorageProvider
    {
        public String GetConfiguration(Guid configurationKey, String nameSpace)
        {
            var cfg = ConfigurationMethods.GetConfiguration(configurationKey, nameSpace);
            // When no record exists, null is returned before any decoding is attempted.
            if (cfg == null)
                return null;

            return Encoding.UTF8.GetString(cfg.ConfigurationBytes);
        }

        public DateTime SaveConfiguration(Guid configurationKey, String nameSpace, string configuration)
        {
            // The returned time is the ModifiedDateTime of the entity that ConfigurationMethods
            // hands back, not a time taken here.
            return ConfigurationMethods.SaveConfiguration(new Share.Entity.Configuration {
                ConfigurationKey = configurationKey,
                Namespace = nameSpace,
                ConfigurationBytes = Encoding.UTF8.GetBytes(configuration)}).ModifiedDateTime;
        }
    }
}
