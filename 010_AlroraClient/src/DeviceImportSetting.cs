/*
 * Records how a device plugin was imported: the plugin class, the solution and DLL paths, the
 * build and import times, and the list of DLLs, marked as a data contract so
 * DataContractSerializer can persist it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Client
{
    [DataContract()]
    public class DeviceImportSetting
    {
        [DataMember()]
        public string PluginClassName { get; set; }

        [DataMember()]
        public string SolutionPath { get; set; }

        [DataMember()]
        public string DeviceDllPath { get; set; }

        [DataMember()]
        public DateTime DeviceBuildDateTime { get; set; }

        [DataMember()]
        public List<string> Dlls { get; set; }

        [DataMember()]
        public DateTime ImportDate { get; set; }
    }
}
