// Stand-in for the Appccelerate.EventBroker package: subscriber handlers (how a subscriber is called).
using System;
using System.Reflection;
using System.Threading.Tasks;
using Appccelerate.EventBroker.Exceptions;
using Appccelerate.EventBroker.Internals;
using Appccelerate.EventBroker.Internals.Subscriptions;

namespace Appccelerate.EventBroker.Handlers
{
    public abstract class EventBrokerHandlerBase
    {
        private IExtensionHost extensionHost;

        public abstract HandlerKind Kind { get; }

        public abstract void Handle(IEventTopicInfo eventTopic, object subscriber, object sender, EventArgs e, IDelegateWrapper delegateWrapper);

        internal void Initialize(IExtensionHost host)
        {
            extensionHost = host;
        }

        /// <summary>
        /// Tells the extensions about the subscriber's exception; unless one of them marks it
        /// handled, the inner exception is rethrown.
        /// </summary>
        protected void HandleSubscriberMethodException(TargetInvocationException targetInvocationException, IEventTopicInfo eventTopic)
        {
            Ensure.ArgumentNotNull(targetInvocationException, "targetInvocationException");

            var exception = targetInvocationException.InnerException ?? targetInvocationException;
            var context = new ExceptionHandlingContext();
            if (extensionHost != null)
                extensionHost.ForEach(extension => extension.SubscriberExceptionOccurred(eventTopic, exception, context));

            if (!context.IsHandled)
                throw new EventTopicException(string.Format("Subscriber of {0} threw an exception.", eventTopic.Uri), exception);
        }
    }

    /// <summary>Calls the subscriber on the publisher's thread.</summary>
    public class OnPublisher : EventBrokerHandlerBase
    {
        public override HandlerKind Kind
        {
            get { return HandlerKind.Synchronous; }
        }

        public override void Handle(IEventTopicInfo eventTopic, object subscriber, object sender, EventArgs e, IDelegateWrapper delegateWrapper)
        {
            try
            {
                delegateWrapper.Invoke(subscriber, sender, e);
            }
            catch (TargetInvocationException exception)
            {
                HandleSubscriberMethodException(exception, eventTopic);
            }
        }
    }

    /// <summary>Calls the subscriber on a thread-pool thread; the publisher does not wait.</summary>
    public class OnBackground : EventBrokerHandlerBase
    {
        public override HandlerKind Kind
        {
            get { return HandlerKind.Asynchronous; }
        }

        public override void Handle(IEventTopicInfo eventTopic, object subscriber, object sender, EventArgs e, IDelegateWrapper delegateWrapper)
        {
            Task.Run(() =>
            {
                try
                {
                    delegateWrapper.Invoke(subscriber, sender, e);
                }
                catch (TargetInvocationException exception)
                {
                    HandleSubscriberMethodException(exception, eventTopic);
                }
            });
        }
    }
}

namespace Appccelerate.EventBroker
{
    public class EventTopicException : Exception
    {
        public EventTopicException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace Appccelerate.Events
{
    /// <summary>Event arguments carrying one value.</summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
