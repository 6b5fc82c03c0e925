/*
 * Reads and writes Configuration records and lets callers handle them through the generic
 * Configuration<T> wrapper. Reads match on both key and namespace, while saves look up by key
 * alone and then insert or update.
 */
using Alrora.Share.Entity;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using SharedConfiguration = Alrora.Share.Entity.Configuration;

namespace Alrora.DataLayer
{
    /// <summary>
    /// Static helpers that read and write named settings records; each call opens and disposes its
    /// own AlroraContext, so no tracked entities outlive a call.
    /// </summary>
    public static class ConfigurationMethods
    {
        public static SharedConfiguration GetConfiguration(Guid configurationKey, string nameSpace)
        {
            using (var context = new AlroraContext())
            {
                return context.Configurations.FirstOrDefault(c => c.ConfigurationKey == configurationKey && c.Namespace == nameSpace);
            }
        }
        /// <summary>
        /// With no stored record, returns an unsaved wrapper for the key and namespace whose item
        /// comes from factory, or is null when factory is null; nothing is stored until
        /// SaveConfiguration runs.
        /// </summary>
        public static Configuration<T> GetConfiguration<T>(Guid configurationKey, string nameSpace, Func<T> factory) where T : class, new()
        {
            SharedConfiguration configuration = GetConfiguration(configurationKey, nameSpace);

            if (configuration is not null)
                return new Configuration<T>(configuration);

            Configuration<T> config = new(new SharedConfiguration { ConfigurationKey = configurationKey, Namespace = nameSpace });
            config.Item = factory?.Invoke();

            return config;
        }
        public static void SaveConfiguration<T>(Configuration<T> config) where T : class, new()
        {
            // Update is called on the wrapper before its InnerConfiguration is saved.
            config.Update();
            SaveConfiguration(config.InnerConfiguration);
        }
        public static SharedConfiguration SaveConfiguration(SharedConfiguration configuration)
        {
            using (var context = new AlroraContext())
            {
                DateTime timestamp = DateTime.UtcNow;
                // Matches on key only, so saving a record whose key exists under another namespace
                // moves that row to the new namespace instead of adding one.
                SharedConfiguration existingConfiguration = context.Configurations.FirstOrDefault(c => c.ConfigurationKey == configuration.ConfigurationKey);

                if (existingConfiguration is null)
                {
                    existingConfiguration = configuration;
                    existingConfiguration.CreatedDateTime = timestamp;
                    context.Configurations.Add(existingConfiguration);
                }
                else
                {
                    existingConfiguration.Namespace = configuration.Namespace;
                    existingConfiguration.ConfigurationBytes = configuration.ConfigurationBytes;
                }

                configuration.ModifiedDateTime = timestamp;
                context.SaveChanges();

                // Returns the tracked row: the argument itself when inserted, otherwise the
                // existing row.
                return existingConfiguration;
            }
        }
    }
}
