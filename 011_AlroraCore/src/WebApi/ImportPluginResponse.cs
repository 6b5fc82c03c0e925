/*
 * Wraps plugin entries as the single serialized member of a plugin import response.
 */
#region

using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace Alrora.Core.WebApi
{
    [DataContract]
    public class ImportPluginResponse
    {
        public ImportPluginResponse(List<AlroraPlugin> plugins)
        {
            // Holds the caller's list reference rather than a copy.
            Plugins = plugins;
        }

        [DataMember]
        public List<AlroraPlugin> Plugins { get; private set; }
    }
}
