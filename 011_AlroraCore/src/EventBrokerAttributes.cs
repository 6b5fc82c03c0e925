using System;
using HandlerRestriction = Appccelerate.EventBroker.HandlerRestriction;

namespace Alrora.Core
{
    /// <summary>
    /// Marks an event of a device or service as a publication on the event broker under Topic
    /// (a "topic://..." string). Description is shown to users picking topics to subscribe to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = true, Inherited = true)]
    public class EventPublicationAttribute : Attribute
    {
        public EventPublicationAttribute(string topic)
            : this(topic, null)
        {
        }

        public EventPublicationAttribute(string topic, string description)
        {
            Topic = topic;
            Description = description;
            HandlerRestriction = HandlerRestriction.None;
            MatcherTypes = new Type[0];
        }

        public string Topic { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// What the publication demands of subscribers' handlers; None by default.
        /// </summary>
        public HandlerRestriction HandlerRestriction { get; set; }

        public Type[] MatcherTypes { get; set; }
    }

    /// <summary>
    /// Marks a method as a subscriber of the broker topic. The handler runs on the publisher's
    /// thread unless HandlerType asks for a background thread.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic)
            : this(topic, HandlerType.OnPublisherThread)
        {
        }

        public EventSubscriptionAttribute(string topic, HandlerType handlerType)
        {
            Topic = topic;
            HandlerType = handlerType;
            MatcherTypes = new Type[0];
        }

        public string Topic { get; private set; }

        public HandlerType HandlerType { get; private set; }

        public Type[] MatcherTypes { get; set; }
    }
}
