// Stand-in for the Appccelerate.EventBroker package: extension base class and the factory.
using System;
using System.Collections.Generic;
using Appccelerate.EventBroker.Exceptions;
using Appccelerate.EventBroker.Internals;
using Appccelerate.EventBroker.Internals.Inspection;

namespace Appccelerate.EventBroker.Extensions
{
    /// <summary>Extension whose notifications do nothing until overridden.</summary>
    public abstract class EventBrokerExtensionBase : IEventBrokerExtension
    {
        public virtual void ScannedInstanceForPublicationsAndSubscriptions(object instance, IEnumerable<PropertyPublicationScanResult> foundPublications, IEnumerable<PropertySubscriptionScanResult> foundSubscriptions)
        {
        }

        public virtual void FiredEvent(IEventTopicInfo eventTopic, IPublication publication, object sender, EventArgs e)
        {
        }

        public virtual void SubscriberExceptionOccurred(IEventTopicInfo eventTopic, Exception exception, ExceptionHandlingContext context)
        {
        }
    }
}

namespace Appccelerate.EventBroker.Factories
{
    /// <summary>Creates the inspector the broker scans registered objects with.</summary>
    public class StandardFactory : IFactory
    {
        protected IExtensionHost ExtensionHost { get; private set; }

        public virtual void Initialize(IExtensionHost extensionHost)
        {
            ExtensionHost = extensionHost;
        }

        /// <summary>The product's factories override this with their own inspector.</summary>
        public virtual IEventInspector CreateEventInspector()
        {
            throw new NotSupportedException("This stand-in needs a factory that supplies its own event inspector.");
        }
    }
}
