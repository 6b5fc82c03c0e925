/*
 * Carries one plugin's identity, version, build time and deleted and disabled flags across the web
 * API as a data contract. A data contract serializer sets the private setters directly on
 * deserialization and does not call the constructor.
 */
#region

using System;
using System.Runtime.Serialization;

#endregion

namespace Alrora.Core.WebApi
{
    [DataContract]
    public class AlroraPlugin
    {
        public AlroraPlugin(Guid pluginKey, string pluginClassName, Version assemblyVersion,
            DateTime? buildDateTime, bool isDeleted, bool isDisabled)
        {
            // Arguments are stored as given with no checks, so a null name or version is kept.
            PluginKey = pluginKey;
            PluginClassName = pluginClassName;
            AssemblyVersion = assemblyVersion;
            BuildDateTime = buildDateTime;
            IsDeleted = isDeleted;
            IsDisabled = isDisabled;
        }

        [DataMember]
        public Guid PluginKey { get; private set; }

        [DataMember]
        public string PluginClassName { get; private set; }

        [DataMember]
        public Version AssemblyVersion { get; private set; }

        [DataMember]
        public DateTime? BuildDateTime { get; private set; }

        [DataMember]
        public bool IsDeleted { get; private set; }

        [DataMember]
        public bool IsDisabled { get; private set; }
    }
}
