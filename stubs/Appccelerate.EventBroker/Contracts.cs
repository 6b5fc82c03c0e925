// Stand-in for the Appccelerate.EventBroker package: the public contracts the product calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using Appccelerate.EventBroker.Exceptions;
using Appccelerate.EventBroker.Internals;
using Appccelerate.EventBroker.Internals.Inspection;

namespace Appccelerate.EventBroker
{
    /// <summary>What a publication demands of its subscribers' handlers; None (-1) demands nothing.</summary>
    public enum HandlerRestriction
    {
        None = -1,
        Synchronous = 0,
        Asynchronous = 1
    }

    public enum HandlerKind
    {
        Synchronous,
        Asynchronous
    }

    public interface IEventTopicInfo
    {
        string Uri { get; }
    }

    public interface IPublication
    {
        object Publisher { get; }

        HandlerRestriction HandlerRestriction { get; }
    }

    public interface IFactory
    {
        void Initialize(IExtensionHost extensionHost);

        IEventInspector CreateEventInspector();
    }

    public interface IEventBrokerExtension
    {
        void ScannedInstanceForPublicationsAndSubscriptions(object instance, IEnumerable<PropertyPublicationScanResult> foundPublications, IEnumerable<PropertySubscriptionScanResult> foundSubscriptions);

        void FiredEvent(IEventTopicInfo eventTopic, IPublication publication, object sender, EventArgs e);

        void SubscriberExceptionOccurred(IEventTopicInfo eventTopic, Exception exception, ExceptionHandlingContext context);
    }
}

namespace Appccelerate.EventBroker.Exceptions
{
    public class ExceptionHandlingContext
    {
        public bool IsHandled { get; private set; }

        public void SetHandled()
        {
            IsHandled = true;
        }
    }
}

namespace Appccelerate.EventBroker.Internals
{
    public interface IExtensionHost
    {
        void ForEach(Action<IEventBrokerExtension> action);
    }
}

namespace Appccelerate.EventBroker.Internals.Subscriptions
{
    public interface IDelegateWrapper
    {
        void Invoke(object subscriber, object sender, EventArgs e);
    }
}

namespace Appccelerate.EventBroker.Internals.Exceptions
{
    public class PublisherEventNotFoundException : Exception
    {
        public PublisherEventNotFoundException(Type publisherType, string eventName)
            : base(string.Format("Event {0} not found on publisher type {1}.", eventName, publisherType))
        {
        }
    }
}

namespace Appccelerate.EventBroker.Internals.Inspection
{
    public interface IEventInspector
    {
        ScanResult Scan(object instance);

        EventInfo ScanPublisherForEvent(object publisher, string eventName);
    }

    public class PropertyPublicationScanResult
    {
        public PropertyPublicationScanResult(string topic, EventInfo @event, HandlerRestriction handlerRestriction, IEnumerable<Type> publicationMatcherTypes)
        {
            Topic = topic;
            Event = @event;
            HandlerRestriction = handlerRestriction;
            PublicationMatcherTypes = publicationMatcherTypes;
        }

        public string Topic { get; private set; }

        public EventInfo Event { get; private set; }

        public HandlerRestriction HandlerRestriction { get; private set; }

        public IEnumerable<Type> PublicationMatcherTypes { get; private set; }
    }

    public class PropertySubscriptionScanResult
    {
        public PropertySubscriptionScanResult(string topic, MethodInfo method, Type handlerType, IEnumerable<Type> subscriptionMatcherTypes)
        {
            Topic = topic;
            Method = method;
            HandlerType = handlerType;
            SubscriptionMatcherTypes = subscriptionMatcherTypes;
        }

        public string Topic { get; private set; }

        public MethodInfo Method { get; private set; }

        public Type HandlerType { get; private set; }

        public IEnumerable<Type> SubscriptionMatcherTypes { get; private set; }
    }

    public class ScanResult
    {
        public ScanResult(IEnumerable<PropertyPublicationScanResult> publications, IEnumerable<PropertySubscriptionScanResult> subscriptions)
        {
            Publications = publications;
            Subscriptions = subscriptions;
        }

        public IEnumerable<PropertyPublicationScanResult> Publications { get; private set; }

        public IEnumerable<PropertySubscriptionScanResult> Subscriptions { get; private set; }
    }
}
