/*
 * Parses a slash-separated "Group/Tab/Channel[/Index]" string into its parts without throwing.
 * Failures are recorded in ParseError instead.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Core
{
    [DataContract]
    public class DevicePath
    {
        public DevicePath(string path)
        {
            ParseInternal(path);
        }

        [DataMember] public string GroupName { get; private set; }
        [DataMember] public string TabName { get; private set; }
        [DataMember] public string ChannelName { get; private set; }
        [DataMember] public int DeviceIndex { get; private set; }
        [DataMember] public string ParseError { get; private set; }
        [DataMember] public bool HasDeviceIndex { get; private set; }

        /// <summary>
        /// "G/T/C/2" yields G, T, C, index 2 with HasDeviceIndex true. "G/T/C" yields index 0 with
        /// HasDeviceIndex false, and segments after the fourth are ignored. Fewer than three
        /// segments, a null path, or a non-integer fourth segment set ParseError, and fields
        /// assigned before the failure keep their values. A bad index therefore leaves
        /// HasDeviceIndex true with DeviceIndex 0.
        /// </summary>
        void ParseInternal(string path)
        {
            try
            {
                string[] cols = path.Trim().Split(new char[] { '/' });
                if(cols.Length < 3)
                    throw new Exception(string.Format("Invalid path '{0}'. Expected GroupName/TabName/ChannelName [/DeviceIndex]", path));

                GroupName = cols[0].Trim();
                TabName = cols[1].Trim();
                ChannelName = cols[2].Trim();

                HasDeviceIndex = cols.Length > 3;

                int deviceIndex = 0;
                if(cols.Length > 3 && !int.TryParse(cols[3].Trim(), out deviceIndex)) throw new Exception(string.Format("Couldn't parse {0} into an integer.", cols[3]));
                DeviceIndex = deviceIndex;
            }
            catch(Exception e) { ParseError = string.Format("Unexpected error during parse: {0}", e.Message); }
        }

        public override string ToString()
        {
            // Always prints four segments, so "G/T/C" comes back as "G/T/C/0".
            return string.Format("{0}/{1}/{2}/{3}", GroupName, TabName, ChannelName, DeviceIndex);
        }
        /// <summary>
        /// Never throws; callers must check ParseError.
        /// </summary>
        public static DevicePath Parse(string path)
        {
            return new DevicePath(path);
        }
    }
}
