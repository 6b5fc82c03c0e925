using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    public static class ChannelHelpers
    {
        public static bool IsChannelEditWindowOpen { get; set; }

        /// <summary>
        /// Device plugins are resolved by PluginKey; a device with no matching definition gets a
        /// null Plugin.
        /// </summary>
        public static Channel ChannelFromString(string channelString, SafeObservable<Plugin> deviceDefinitions)
        {
            var channel = channelString.Deserialize<Channel>();

            // find the device definition for this device from the plugin store
            foreach (var device in channel.Devices.ToList())
            {
                device.Plugin = deviceDefinitions.FirstOrDefault(d => d.PluginKey == device.PluginKey);
            }

            return channel;
        }

        /// <summary>
        /// Returns a deep copy made by a serialize/deserialize round trip, so stripping fields
        /// below leaves the view model's entity untouched.
        /// </summary>
        public static Channel ChannelForSave(ChannelVm channelVm)
        {
            var channel = Serialization.Serialize(channelVm.ChannelEntity, false).Deserialize<Channel>();

            // don't save the group, we'll set the key before we save
            channel.ChannelGroup = null;
            
            // we're going to save it now, so if the key is TabVm.DefaultTab, set it to the actual tab key
            if (channel.ChannelGroupKey == TabVm.DefaultTab)
            {
                channel.ChannelGroupKey = channelVm.Tab.Group.GroupEntity.ChannelGroupKey;
            }

            // reset last error since we already saved it otherwise
            // it causes OCC and we end up with a false negative for collision
            channel.LastError = string.Empty;

            // Runtime-only device state (plugin, UI, configuration, error, attachments) is cleared
            // so it is not persisted with the channel.
            foreach (var device in channel.Devices.ToList())
            {
                if (device.Attachments != null)
                {
                    device.Attachments.Clear();
                }
                
                device.DeviceConfigurationFactory = null;
                device.DeviceConfiguration = null;
                device.Plugin = null;
                device.DeviceUi = null;
                device.Error = null;
            }

            return channel;
        }

        /// <summary>
        /// Escapes characters that are invalid in file names; convertBack reverses it. Example:
        /// "a:b" becomes "a%3Ab" and back. A literal "%3A" already in the input also decodes to
        /// ":".
        /// </summary>
        public static string ReplaceSpecialCharacters(string stringToProcess, bool convertBack)
        {
            // special char - http://www.w3schools.com/tags/ref_urlencode.asp
            // http://www.w3schools.com/html/html_urlencode.asp
            var specialChars = new[] { "<", ">", ":", "\"", "/", "\\", "|", "?", "*" };
            // the ASCII % value
            var convertChars = new[] { "%3C", "%3E", "%3A", "%22", "%2F", "%5C", "%7C", "%3F", "%2A" };

            // specialChars and convertChars are parallel arrays and must stay the same length and
            // order.
            for (var i = 0; i < specialChars.Length; i++)
            {
                stringToProcess = stringToProcess.Replace(convertBack ? convertChars[i] : specialChars[i],
                                                          convertBack ? specialChars[i] : convertChars[i]);
            }

            return stringToProcess;
        }

        /// <summary>
        /// Recursive, depth-first: a reference's own dependencies are listed before it. Assemblies
        /// from the GAC and their references are skipped. Shared dependencies can appear more than
        /// once, and Assembly.Load throws if a reference cannot be resolved.
        /// </summary>
        public static List<Assembly> GetDependencies(Assembly assembly)
        {
            var results = new List<Assembly>();

            foreach (var referenceName in assembly.GetReferencedAssemblies())
            {
                var referenceAssembly = Assembly.Load(referenceName);
                if (referenceAssembly.GlobalAssemblyCache == false)
                {
                    results.AddRange(GetDependencies(referenceAssembly));
                    results.Add(referenceAssembly);
                }
            }

            return results;
        }
    }
}
