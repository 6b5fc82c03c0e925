/*
 * Carries, for serialization, a count of event history entries, with device and channel group keys
 * that may each be null.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Share
{
    [DataContract]
    public class DeviceEventHistoryCount
    {
        [DataMember]
        public Guid? DeviceKey { get; set; }
        [DataMember]
        public int EventHistoryCount { get; set; }
        [DataMember]
        public Guid? ChannelGroupKey { get; set; }
    }
}
