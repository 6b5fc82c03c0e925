using System;
using System.Runtime.Serialization;

namespace Alrora.Core
{
    /// <summary>
    /// One device of an exported channel. The device's configuration is written next to the
    /// channel file under FileName, which starts with the device's three-digit sequence.
    /// </summary>
    [DataContract()]
    public class ExportedDevice
    {
        [DataMember()]
        public Guid DeviceKey { get; set; }

        [DataMember()]
        public string PluginClassName { get; set; }

        [DataMember()]
        public string DeviceDisplayName { get; set; }

        [DataMember()]
        public string AssemblyName { get; set; }

        [DataMember()]
        public int Sequence { get; set; }

        [DataMember()]
        public int ConfigurationVersion { get; set; }

        [DataMember()]
        public DateTime ConfigurationModifiedDateTime { get; set; }

        [DataMember()]
        public DateTime CreatedDateTime { get; set; }

        [DataMember()]
        public DateTime ModifiedDateTime { get; set; }

        /// <summary>
        /// Free for the code handling an import (not exported), e.g. the device's configuration
        /// text read from the archive.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// e.g. "002 HL7 Listener.device"; characters not allowed in file names are dropped.
        /// </summary>
        public string FileName
        {
            get { return String.Format("{0} {1}.device", Sequence.ToString().PadLeft(3, '0'), (DeviceDisplayName ?? String.Empty).CleanFileName()); }
        }
    }
}
