using System;
using System.Collections.Generic;
using Alrora.Share.Entity;

namespace Alrora.Share
{
    /// <summary>
    /// Gets stored plug-in assembly files, from the database on the server or through the server
    /// from the client.
    /// </summary>
    public interface IEntityProvider
    {
        IList<AssemblyFile> GetPluginAssemblyFiles(string assemblyNameString, Guid? callingDeviceKey);
    }
}
