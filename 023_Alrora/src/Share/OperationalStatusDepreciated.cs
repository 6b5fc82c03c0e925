/*
 * Holds a serializable snapshot of server operational status: server local time, channel state
 * views, per-device event counts, message statistics, and per-group statistics and channel state
 * counts. ChannelStateCount tallies channels as running, paused or stopped, and is used as the
 * value type of GroupChannelCounts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alrora.Queue.Entity;
using Alrora.Share.Entity;

namespace Alrora.Share
{
    [DataContract]
    public class ChannelStateCount 
    {
        [DataMember]
        public int Running { get; set; }
    
        [DataMember]
        public int Paused { get; set; }

        [DataMember]
        public int Stopped { get; set; }
      
    }
    [DataContract]
   public class OperationalStatusDepreciated
    {
        /// <summary>
        /// ChannelEvents and EventCounter store the lists passed in. MessageStatistics starts
        /// empty, and both group dictionaries stay null until assigned.
        /// </summary>
        public OperationalStatusDepreciated(DateTime serverLocalTime, 
            List<ChannelStateView> channelEvents, 
            List<DeviceEventHistoryCount> eventsCounter)
        {
            ServerLocalTime = serverLocalTime;
            ChannelEvents = channelEvents;
            EventCounter = eventsCounter;
            MessageStatistics=new List<MessageStatistic>();
        }
        [DataMember]
        public DateTime ServerLocalTime { get; private set; }
        [DataMember]
        public List<MessageStatistic> MessageStatistics { get; set; }
        [DataMember]
        public List<ChannelStateView> ChannelEvents { get; private set; }

       [DataMember]
       public List<DeviceEventHistoryCount> EventCounter { get; private set; }

        [DataMember]
        public Dictionary<Guid, MessageStatistic> GroupStatistics { get; set; }
        [DataMember]
        public Dictionary<Guid, ChannelStateCount> GroupChannelCounts { get; set; }
    }
}
