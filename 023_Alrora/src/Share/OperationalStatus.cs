using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Share
{
    /// <summary>
    /// Statistics of a server changed since a given version; Version is the latest one included.
    /// </summary>
    [DataContract(IsReference = true)]
    public class OperationalStatus
    {
        [DataMember(Order = 1)]
        public long Version { get; set; }

        [DataMember(Order = 2)]
        public List<ChannelStatistic> ChannelStatistics { get; set; }

        [DataMember(Order = 3)]
        public List<DeviceStatistic> DeviceStatistics { get; set; }

        [DataMember(Order = 4)]
        public List<DeviceStateInfo> DeviceStates { get; set; }

        [DataMember(Order = 5)]
        public List<ChannelGroupState> ChannelGroupStates { get; set; }

        [DataMember(Order = 6)]
        public List<ApplicationServerStatus> ApplicationServerStatuses { get; set; }

        [DataMember(Order = 7)]
        public List<RepositoryStatus> QueueServerStatuses { get; set; }
    }
}
