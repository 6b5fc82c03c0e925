using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Core.WebApi
{
    /// <summary>
    /// A channel as the unit-test API reports it.
    /// </summary>
    [DataContract]
    public class AlroraChannel
    {
        public AlroraChannel(Guid channelKey, string name, ChannelState requestedState, ChannelState actualState,
            string tabName, string groupName, bool isDeleted, DateTime modifiedDateTime, string lastError)
        {
            ChannelKey = channelKey;
            Name = name;
            RequestedState = requestedState;
            ActualState = actualState;
            TabName = tabName;
            GroupName = groupName;
            IsDeleted = isDeleted;
            ModifiedDateTime = modifiedDateTime;
            LastError = lastError;
        }

        [DataMember]
        public Guid ChannelKey { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public ChannelState RequestedState { get; private set; }

        [DataMember]
        public ChannelState ActualState { get; private set; }

        [DataMember]
        public string TabName { get; private set; }

        [DataMember]
        public string GroupName { get; private set; }

        [DataMember]
        public bool IsDeleted { get; private set; }

        [DataMember]
        public DateTime ModifiedDateTime { get; private set; }

        [DataMember]
        public string LastError { get; private set; }

        [DataMember]
        public List<AlroraDevice> Devices { get; set; }
    }

    /// <summary>
    /// A device of an AlroraChannel.
    /// </summary>
    [DataContract]
    public class AlroraDevice
    {
        public AlroraDevice(Guid deviceKey, string pluginClassName, int sequence)
        {
            DeviceKey = deviceKey;
            PluginClassName = pluginClassName;
            Sequence = sequence;
        }

        [DataMember]
        public Guid DeviceKey { get; private set; }

        [DataMember]
        public string PluginClassName { get; private set; }

        [DataMember]
        public int Sequence { get; private set; }
    }

    [DataContract]
    public class GetChannelResponse
    {
        public GetChannelResponse(AlroraChannel channel)
        {
            Channel = channel;
        }

        [DataMember]
        public AlroraChannel Channel { get; private set; }
    }

    /// <summary>
    /// With a ChannelKey only that channel is returned; otherwise all channels, or those whose name
    /// matches ChannelNameFilter.
    /// </summary>
    [DataContract]
    public class GetChannelsRequest
    {
        [DataMember]
        public Guid? ChannelKey { get; set; }

        [DataMember]
        public string ChannelNameFilter { get; set; }
    }

    [DataContract]
    public class GetChannelsResponse
    {
        public GetChannelsResponse(List<AlroraChannel> channels)
        {
            Channels = channels;
        }

        [DataMember]
        public List<AlroraChannel> Channels { get; private set; }
    }

    /// <summary>
    /// Asks for up to Top events of a channel (optionally of one device), in a time range and of a
    /// severity; PagingId continues a previous page.
    /// </summary>
    [DataContract]
    public class GetChannelEventRequest
    {
        [DataMember]
        public int Top { get; set; } = 100;

        [DataMember]
        public Guid ChannelKey { get; set; }

        [DataMember]
        public Guid? DeviceKey { get; set; }

        [DataMember]
        public DateTime? StartRange { get; set; }

        [DataMember]
        public DateTime? EndRange { get; set; }

        [DataMember]
        public EventSeverity? Severity { get; set; }

        [DataMember]
        public long? PagingId { get; set; }
    }

    [DataContract]
    public class ChannelEvent
    {
        [DataMember]
        public long EventHistoryId { get; set; }

        [DataMember]
        public Guid? DeviceKey { get; set; }

        [DataMember]
        public int EventId { get; set; }

        [DataMember]
        public EventSeverity EventSeverity { get; set; }

        [DataMember]
        public string Event { get; set; }

        [DataMember]
        public DateTime CreatedDateTimeUtc { get; set; }
    }

    [DataContract]
    public class GetChannelEventResponse
    {
        public GetChannelEventResponse(List<ChannelEvent> events)
        {
            Events = events;
        }

        [DataMember]
        public List<ChannelEvent> Events { get; private set; }
    }

    /// <summary>
    /// Message counts of a queue device (deleted messages already taken off).
    /// </summary>
    [DataContract]
    public class GetQueueStatusResponse
    {
        [DataMember]
        public long Queued { get; set; }

        [DataMember]
        public long Processed { get; set; }

        [DataMember]
        public long Errors { get; set; }

        [DataMember]
        public long Filtered { get; set; }

        [DataMember]
        public long QueuedToday { get; set; }

        [DataMember]
        public long ProcessedToday { get; set; }

        [DataMember]
        public long ErrorsToday { get; set; }

        [DataMember]
        public long FilteredToday { get; set; }

        [DataMember]
        public DateTime? LastQueuedDateTime { get; set; }

        [DataMember]
        public DateTime? LastProcessedDateTime { get; set; }

        [DataMember]
        public DateTime? LastErrorDateTime { get; set; }
    }

    /// <summary>
    /// Deletes either the listed messages or, with a QueueType, the device's whole queue.
    /// </summary>
    [DataContract]
    public class DeleteMessagesRequest
    {
        [DataMember]
        public Guid DeviceKey { get; set; }

        [DataMember]
        public QueueType? QueueType { get; set; }

        [DataMember]
        public List<long> MessagesToDelete { get; set; }
    }
}
