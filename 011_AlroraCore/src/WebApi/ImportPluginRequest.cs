/*
 * Packs plugin assemblies as pairs of file name and raw bytes, plus a flag, into a serializable
 * request; AddAssembly loads each entry from disk.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Core.WebApi
{
    [DataContract]
    public class ImportPluginRequest
    {
        private List<KeyValuePair<string, byte[]>> _assemblies;
        private bool _updateAllChannelsToThisVersion;

        [DataMember()]
        public List<KeyValuePair<string, byte[]>> Assemblies
        {
            // Created on first read, so callers never get null even when the field was never set.
            get { return _assemblies ?? (_assemblies = new List<KeyValuePair<string, byte[]>>()); }
        }

        [DataMember()]
        public bool UpdateAllChannelsToThisVersion
        {
            get { return _updateAllChannelsToThisVersion; }
            set { _updateAllChannelsToThisVersion = value; }
        }

        public void AddAssembly(string pathToAssembly)
        {
            var b = System.IO.File.ReadAllBytes(pathToAssembly);

            // Only the file name is kept, so two paths with the same name give duplicate keys.
            this.Assemblies.Add(new KeyValuePair<string, byte[]>(System.IO.Path.GetFileName(pathToAssembly),
                b));

        }
    }
}
