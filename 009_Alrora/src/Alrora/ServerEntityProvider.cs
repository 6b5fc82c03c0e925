/*
 * Answers plugin assembly file requests by forwarding them to ChannelMethods.Instance and
 * returning the result as a read-only list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alrora.DataLayer;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora {
    public class ServerEntityProvider : IEntityProvider {
        public IList<AssemblyFile> GetPluginAssemblyFiles(string assemblyNameString, Guid? callingDeviceKey) {
            // callingDeviceKey goes unused, and the read-only wrapper blocks callers from adding
            // or removing entries.
            return new ReadOnlyCollection<AssemblyFile>((IList<AssemblyFile>)ChannelMethods.Instance.GetPluginAssemblyFiles(assemblyNameString, false));
        }
    }
}
