// Stand-in for the Appccelerate.EventBroker package: the in-process broker (topics, publications, subscriptions).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Appccelerate.EventBroker.Handlers;
using Appccelerate.EventBroker.Internals;
using Appccelerate.EventBroker.Internals.Inspection;
using Appccelerate.EventBroker.Internals.Subscriptions;

namespace Appccelerate.EventBroker
{
    /// <summary>
    /// Objects registered here are scanned by the factory's inspector: their publications (events)
    /// and subscriptions (methods) join topics by URI, and a fired topic calls every subscriber
    /// through its handler (publisher thread or background).
    /// </summary>
    public class EventBroker : IDisposable
    {
        private readonly object sync = new object();
        private readonly ExtensionHost extensions = new ExtensionHost();
        private readonly IEventInspector inspector;
        private readonly Dictionary<string, EventTopic> topics = new Dictionary<string, EventTopic>();

        public EventBroker(IFactory factory)
        {
            Ensure.ArgumentNotNull(factory, "factory");
            factory.Initialize(extensions);
            inspector = factory.CreateEventInspector();
        }

        public void AddExtension(IEventBrokerExtension extension)
        {
            extensions.Add(extension);
        }

        public void Register(object item)
        {
            Ensure.ArgumentNotNull(item, "item");
            var scan = inspector.Scan(item);
            lock (sync)
            {
                foreach (var p in scan.Publications)
                    GetTopic(p.Topic).AddPublication(new Publication(this, item, p.Event, p.HandlerRestriction));
                foreach (var s in scan.Subscriptions)
                {
                    var handler = (EventBrokerHandlerBase)Activator.CreateInstance(s.HandlerType);
                    handler.Initialize(extensions);
                    GetTopic(s.Topic).Subscriptions.Add(new Subscription(item, s.Method, handler));
                }
            }
        }

        public void Unregister(object item)
        {
            Ensure.ArgumentNotNull(item, "item");
            lock (sync)
            {
                foreach (var topic in topics.Values)
                {
                    foreach (var publication in topic.Publications.Where(p => ReferenceEquals(p.Publisher, item)).ToList())
                    {
                        publication.Unhook();
                        topic.Publications.Remove(publication);
                    }
                    topic.Subscriptions.RemoveAll(s => ReferenceEquals(s.Subscriber, item));
                }
            }
        }

        public void Fire(string topic, object publisher, HandlerRestriction handlerRestriction, object sender, EventArgs eventArgs)
        {
            Ensure.ArgumentNotNullOrEmpty(topic, "topic");
            EventTopic eventTopic;
            IPublication publication;
            lock (sync)
            {
                eventTopic = GetTopic(topic);
                publication = eventTopic.Publications.FirstOrDefault(p => ReferenceEquals(p.Publisher, publisher))
                              ?? new Publication(this, publisher, null, handlerRestriction);
            }
            Fire(eventTopic, publication, handlerRestriction, sender, eventArgs);
        }

        internal void Fire(EventTopic eventTopic, IPublication publication, HandlerRestriction handlerRestriction, object sender, EventArgs eventArgs)
        {
            extensions.ForEach(extension => extension.FiredEvent(eventTopic, publication, sender, eventArgs));

            List<Subscription> subscriptions;
            lock (sync)
                subscriptions = eventTopic.Subscriptions.ToList();

            foreach (var subscription in subscriptions)
            {
                var kind = subscription.Handler.Kind;
                if ((handlerRestriction == HandlerRestriction.Synchronous && kind != HandlerKind.Synchronous)
                    || (handlerRestriction == HandlerRestriction.Asynchronous && kind != HandlerKind.Asynchronous))
                    throw new InvalidOperationException(string.Format("Subscriber {0} of {1} does not meet the publication's handler restriction {2}.", subscription.Method, eventTopic.Uri, handlerRestriction));
                subscription.Handler.Handle(eventTopic, subscription.Subscriber, sender, eventArgs, subscription);
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                foreach (var publication in topics.Values.SelectMany(t => t.Publications))
                    publication.Unhook();
                topics.Clear();
            }
        }

        private EventTopic GetTopic(string uri)
        {
            EventTopic topic;
            if (!topics.TryGetValue(uri, out topic))
                topics.Add(uri, topic = new EventTopic(uri));
            return topic;
        }

        private class ExtensionHost : IExtensionHost
        {
            private readonly List<IEventBrokerExtension> list = new List<IEventBrokerExtension>();

            public void Add(IEventBrokerExtension extension)
            {
                lock (list)
                    list.Add(extension);
            }

            public void ForEach(Action<IEventBrokerExtension> action)
            {
                IEventBrokerExtension[] copy;
                lock (list)
                    copy = list.ToArray();
                foreach (var extension in copy)
                    action(extension);
            }
        }

        internal class EventTopic : IEventTopicInfo
        {
            public EventTopic(string uri)
            {
                Uri = uri;
                Publications = new List<Publication>();
                Subscriptions = new List<Subscription>();
            }

            public string Uri { get; private set; }

            public List<Publication> Publications { get; private set; }

            public List<Subscription> Subscriptions { get; private set; }

            public void AddPublication(Publication publication)
            {
                publication.Hook(this);
                Publications.Add(publication);
            }
        }

        /// <summary>A publisher's event joined to a topic: raising the event fires the topic.</summary>
        internal class Publication : IPublication
        {
            private static readonly MethodInfo RaiseMethod = typeof(Publication).GetMethod("Raise", BindingFlags.Instance | BindingFlags.NonPublic);
            private readonly EventBroker broker;
            private readonly EventInfo eventInfo;
            private EventTopic topic;
            private Delegate handler;

            public Publication(EventBroker broker, object publisher, EventInfo eventInfo, HandlerRestriction handlerRestriction)
            {
                this.broker = broker;
                this.eventInfo = eventInfo;
                Publisher = publisher;
                HandlerRestriction = handlerRestriction;
            }

            public object Publisher { get; private set; }

            public HandlerRestriction HandlerRestriction { get; private set; }

            public void Hook(EventTopic eventTopic)
            {
                topic = eventTopic;
                handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, RaiseMethod);
                eventInfo.AddEventHandler(Publisher, handler);
            }

            public void Unhook()
            {
                if (handler != null)
                    eventInfo.RemoveEventHandler(Publisher, handler);
                handler = null;
            }

            private void Raise(object sender, EventArgs e)
            {
                broker.Fire(topic, this, HandlerRestriction, sender, e);
            }
        }

        /// <summary>A subscriber's method joined to a topic, called through its handler.</summary>
        internal class Subscription : IDelegateWrapper
        {
            public Subscription(object subscriber, MethodInfo method, EventBrokerHandlerBase handler)
            {
                Subscriber = subscriber;
                Method = method;
                Handler = handler;
            }

            public object Subscriber { get; private set; }

            public MethodInfo Method { get; private set; }

            public EventBrokerHandlerBase Handler { get; private set; }

            public void Invoke(object subscriber, object sender, EventArgs e)
            {
                var target = Method.IsStatic ? null : subscriber;
                var arguments = Method.GetParameters().Length == 0 ? new object[0] : new[] { sender, e };
                Method.Invoke(target, arguments);
            }
        }
    }
}
