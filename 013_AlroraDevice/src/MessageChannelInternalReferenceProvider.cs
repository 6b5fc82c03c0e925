/*
 * Resolves an assembly name requested for a plugin class against the device types of one message
 * channel. The first lookup caches each device type's full name with its assembly name. A request
 * matching the plugin assembly by name and version is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device
{
    public class MessageChannelInternalReferenceProvider : IInternalReferenceProvider
    {
        private readonly MessageChannel _messageChannel;
        private readonly Dictionary<string, AssemblyName> _internalReferenceCache = new Dictionary<string, AssemblyName>();

        public MessageChannelInternalReferenceProvider(IMessageChannelDevice messageChannel)
        {
            // The cast requires a MessageChannelDevice; any other IMessageChannelDevice throws
            // InvalidCastException.
            MessageChannelDevice msgChDev = (MessageChannelDevice)messageChannel;
            _messageChannel = msgChDev.MessageChannel;
        }

        public string GetInternalAssemblyName(AssemblyName assemblyName, string pluginClassName)
        {
            // Cache subsequent lookups
            int index = _internalReferenceCache.Count;
            
            // The body runs at most once per call, and only while the cache is empty; a channel
            // with no devices leaves it empty, so each call rescans.
            while (index == 0)
            {
                // Load the cache with the plugin(s) corresponding class/assembly name
                foreach (MessageChannelDevice device in _messageChannel.Devices)
                {
                    Type deviceType = device.Device.GetType();
                    if (!_internalReferenceCache.ContainsKey(deviceType.FullName))
                    {
                        _internalReferenceCache.Add(deviceType.FullName, deviceType.Assembly.GetName());
                    }
                }
                break;
            }

            AssemblyName pluginAssemblyName;
            // Keys are type full names, so an unknown plugin class name yields null.
            if (!_internalReferenceCache.TryGetValue(pluginClassName, out pluginAssemblyName))
                return null;

            // Compare the assemblies. If they're the same, fullName can be used as is
            if (string.Compare(pluginAssemblyName.Name, assemblyName.Name, StringComparison.OrdinalIgnoreCase) == 0 && pluginAssemblyName.Version.Equals(assemblyName.Version))
                return assemblyName.FullName;
            
            AssemblyName internalAssemblyName;
            // Looks the requested simple name up among the entries returned for the plugin's
            // assembly and returns that entry's full name.
            if (AssemblyReferenceCacheCecil.GetReferencedAssemblies(pluginAssemblyName).TryGetValue(assemblyName.Name, out internalAssemblyName))
                return internalAssemblyName.FullName;

            // Not one of ours
            return null;
        }
    }
}
