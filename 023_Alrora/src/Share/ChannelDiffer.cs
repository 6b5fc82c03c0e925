/*
 * Builds a list of change records between two versions of a channel by matching their devices on
 * DeviceKey. Updated devices are walked in Sequence order. A changed plugin gives one "Configured
 * for" record, and an unchanged plugin has its configuration objects compared property by
 * property. A device missing from the original gives a "Hidden" record. A second pass adds a
 * "Device removed" record for each non-deleted original device that is absent from the update.
 * Plugin definitions are looked up by PluginKey only to name the plugins in those records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Alrora.Share.Entity;

namespace Alrora.Share
{
    /// <summary>
    /// Provides objects that are able to determine the differences in Channels
    /// that are passed to it.
    /// </summary>
    public class ChannelDiffer
    {
        /// <summary>
        /// Compares two Channels and returns the detailed changes between them
        /// </summary>
        /// <param name="originalChannel"></param>
        /// <param name="updatedChannel"></param>
        /// <param name="deviceDefinitions"></param>
        /// <returns></returns>
        public static List<ChangeTrackingDetail> CompareChannels(Channel originalChannel, Channel updatedChannel, List<Plugin> deviceDefinitions)
        {
            // Only public members are compared, and at most 999 differences are collected per
            // comparison. The same comparer instance is reused for every device.
            var changes = new CompareObjects()
            {
                MaxDifferences = 999,
                ComparePrivateProperties = false,
                ComparePrivateFields = false
            };
            var differences = new List<ChangeTrackingDetail>();
            // An element named m_StatusInformation is left out of every configuration comparison.
            changes.ElementsToIgnore.Add("m_StatusInformation");
            foreach (var newDevice in updatedChannel.Devices.OrderBy(a => a.Sequence))
            {
                // This is null when no definition has this PluginKey, and the record text then
                // uses a fixed placeholder instead of a class name.
                var defn = deviceDefinitions.FirstOrDefault(a => a.PluginKey == newDevice.PluginKey);
                var oldDevice = originalChannel.Devices.FirstOrDefault(a => a.DeviceKey == newDevice.DeviceKey);
                if (oldDevice != null)
                {
                    // When the plugin changed, the configurations are not compared. One record
                    // with an empty PropertyName holds the old and new plugin class names instead.
                    if (newDevice.PluginKey != oldDevice.PluginKey)
                    {
                        var oldDefn = deviceDefinitions.FirstOrDefault(a => a.PluginKey == oldDevice.PluginKey);
                        var oldCommand = String.Format("Configured for {0}", oldDefn == null ? "Unkown" : oldDefn.PluginClassName);
                        var newCommand = String.Format("Configured for {0}", defn == null ? "Unkown" : defn.PluginClassName);
                        differences.Add(new ChangeTrackingDetail()
                            {
                                DeviceKey = newDevice.DeviceKey,
                                PropertyName = "",
                                OriginalValue = oldCommand,
                                NewValue = newCommand
                            });
                    }
                    else
                    {
                        //Create device config factory object using definition properties
                        if (newDevice.DeviceConfigurationFactory == null)
                            newDevice.DeviceConfigurationFactory = newDevice.CreateConfigurationFactory(null);
                        // If the factory still cannot be created, the whole comparison stops and
                        // the caller gets null, not the differences gathered so far.
                        if (newDevice.DeviceConfigurationFactory == null) return null;

                        INotifyPropertyChanged newConfig = newDevice.DeviceConfiguration;
                        INotifyPropertyChanged oldConfig = oldDevice.DeviceConfiguration;
                        if (newDevice.DeviceConfiguration == null)
                            newConfig = newDevice.DeviceConfigurationFactory.LoadConfiguration(newDevice.Configuration);
                        if (oldDevice.DeviceConfigurationFactory == null)
                            oldDevice.DeviceConfigurationFactory = newDevice.CreateConfigurationFactory(null);
                        if (oldDevice.DeviceConfiguration == null)
                            oldConfig = oldDevice.DeviceConfigurationFactory.LoadConfiguration(oldDevice.Configuration);

                        // A configuration is loaded only when none is already attached; otherwise
                        // the attached configuration is compared.
                        if (changes.Compare(oldConfig, newConfig)) continue;
                        // Reaching this line means Compare reported differences. Each one is
                        // tagged with the device key, because the comparer only saw the two
                        // configuration objects.
                        changes.Differences.ForEach(a => a.DeviceKey = newDevice.DeviceKey);
                        differences.AddRange(changes.Differences);
                    }
                }
                else
                {
                    // An updated device with no original counterpart is recorded with "Hidden" as
                    // both values, and its configuration is not compared.
                    differences.Add(new ChangeTrackingDetail()
                        {
                            DeviceKey = newDevice.DeviceKey,
                            PropertyName = "",
                            OriginalValue = "Hidden",
                            NewValue = "Hidden"
                        });
                }
            }

            // Original devices already flagged IsDeleted are skipped, so their absence from the
            // update produces no record.
            foreach (var oldDevice in originalChannel.Devices.Where(a => a.IsDeleted == false))
            {
                var newDevice = updatedChannel.Devices.FirstOrDefault(a => a.DeviceKey == oldDevice.DeviceKey);
                if (newDevice == null)
                {
                    differences.Add(new ChangeTrackingDetail()
                    {
                        DeviceKey = oldDevice.DeviceKey,
                        PropertyName = "",
                        OriginalValue = "Device removed",
                        NewValue = "Device removed"
                    });
                }
            }

            return differences;
        }
    }
}
