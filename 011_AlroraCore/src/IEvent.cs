using System;

namespace Alrora.Core
{
    /// <summary>
    /// Defines a mechanism for categorizing an event.
    /// </summary>
    public interface IEvent
    {
        /// <summary>
        /// Gets a value that describes the type of the event.
        /// </summary>
        EventSeverity EventSeverity { get; }

        /// <summary>
        /// Gets the UTC timestamp when the event occured.
        /// </summary>
        DateTime CreatedDateTime { get; }

        /// <summary>
        /// Gets a unique value of the channel that initiated the event.
        /// </summary>
        Guid ChannelKey { get; }

        /// <summary>
        /// Gets a unique value of the device that initiated the event.
        /// </summary>
        Guid? DeviceKey { get; }

        /// <summary>
        /// Gets a numeric value identifying the type of event that occured. 
        /// </summary>
        int? EventId { get; }

        /// <summary>
        /// Gets a text describing the event.
        /// </summary>
        string Event { get; }
    }
}
