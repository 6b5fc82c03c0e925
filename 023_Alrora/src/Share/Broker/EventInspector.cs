/*
 * An event broker inspector that uses reflection and this project's own attributes to find
 * publications and subscriptions. Scan reads public events marked with EventPublicationAttribute
 * and methods marked with EventSubscriptionAttribute. It then reports both lists to every
 * extension of the host and returns them as a ScanResult. A subscription's handler is one of two
 * types fixed at construction, chosen from the attribute's HandlerType.
 */
using System.Collections.Generic;
using System.Reflection;
using Appccelerate;
using Appccelerate.EventBroker;
using Appccelerate.EventBroker.Internals;
using Appccelerate.EventBroker.Internals.Exceptions;
using Appccelerate.EventBroker.Internals.Inspection;
using Alrora.Core;

namespace Alrora.Share.Broker
{
    /// <summary>
    /// 事件监视器
    /// </summary>
    public class EventInspector : IEventInspector
    {
        private readonly IExtensionHost extensionHost;
        /// <summary>
        /// Handler type given to subscriptions whose HandlerType is anything other than
        /// OnBackgroundThread.
        /// </summary>
        private readonly System.Type publisherType;
        /// <summary>
        /// Handler type given to subscriptions marked HandlerType.OnBackgroundThread.
        /// </summary>
        private readonly System.Type subscriberType;

        /// <summary>
        /// 实例化事件监视器
        /// </summary>
        /// <param name="extensionHost">事件转换器</param>
        public EventInspector(IExtensionHost extensionHost) : this(extensionHost, null, null)
        {
        }

        /// <summary>
        /// 使用类型实例化事件监视器
        /// </summary>
        /// <param name="extensionHost">事件转换器</param>
        /// <param name="publisherType">发布事件的类型</param>
        /// <param name="subscriberType">订阅事件的类型</param>
        public EventInspector(IExtensionHost extensionHost, System.Type publisherType, System.Type subscriberType)
        {
            this.extensionHost = extensionHost;
            // A null argument falls back to the broker's own OnPublisher or OnBackground handler
            // type.
            this.publisherType = publisherType ?? typeof(Appccelerate.EventBroker.Handlers.OnPublisher);
            this.subscriberType = subscriberType ?? typeof(Appccelerate.EventBroker.Handlers.OnBackground);
        }

        /// <summary>
        /// 开始监视
        /// </summary>
        /// <param name="instance">要进行事件发布、订阅的实例</param>
        public ScanResult Scan(object instance)
        {
            var publications = ScanForPublications(instance);
            var subscriptions = ScanForSubscriptions(instance);

            // Extensions are told only after both scans are done, so each one sees the full result
            // for the instance.
            extensionHost.ForEach(extension => extension.ScannedInstanceForPublicationsAndSubscriptions(instance, publications, subscriptions));

            return new ScanResult(publications, subscriptions);
        }

        /// <summary>
        /// 查找事件发布者是否包含已经注册的事件
        /// </summary>
        public EventInfo ScanPublisherForEvent(object publisher, string eventName)
        {
            Ensure.ArgumentNotNull(publisher, "publisher");
            Ensure.ArgumentNotNullOrEmpty(eventName, "eventName");

            // GetEvent with only a name searches public events and returns null when none matches,
            // which CheckEventExists turns into an exception.
            var eventInfo = publisher.GetType().GetEvent(eventName);

            CheckEventExists(publisher, eventName, eventInfo);

            return eventInfo;
        }

        /// <summary>
        /// 查找事件发布方法
        /// </summary>
        /// <param name="instance">事件发布者的实例</param>
        private IEnumerable<PropertyPublicationScanResult> ScanForPublications(object instance)
        {
            var publications = new List<PropertyPublicationScanResult>();

            // GetEvents without binding flags returns public events only. Each publication
            // attribute on an event adds its own entry, so an event carrying two topics is
            // published under both.
            var events = instance.GetType().GetEvents();
            foreach (var e in events)
            {
                var eventPublicationAttributes = e.GetCustomAttributes<Alrora.Core.EventPublicationAttribute>(true);
                foreach (var eventPublicationAttribute in eventPublicationAttributes)
                {
                    var publication = new PropertyPublicationScanResult(eventPublicationAttribute.Topic, e, eventPublicationAttribute.HandlerRestriction, eventPublicationAttribute.MatcherTypes);
                    publications.Add(publication);
                }
            }

            return publications;
        }

        /// <summary>
        /// 查找事件订阅方法
        /// </summary>
        /// <param name="instance">事件订阅者实例</param>
        private IEnumerable<PropertySubscriptionScanResult> ScanForSubscriptions(object instance)
        {
            var Subscriptions = new List<PropertySubscriptionScanResult>();

            // Unlike events, methods are searched across public, non-public, static and instance
            // members.
            var methods = instance.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            foreach (var method in methods)
            {
                var EventSubscriptionAttributes = method.GetCustomAttributes<Alrora.Core.EventSubscriptionAttribute>(true);
                foreach (var EventSubscriptionAttribute in EventSubscriptionAttributes)
                {
                    // Example: a HandlerType of OnBackgroundThread picks subscriberType, which
                    // defaults to OnBackground; any other value picks publisherType.
                    var Subscription = new PropertySubscriptionScanResult(EventSubscriptionAttribute.Topic, method, EventSubscriptionAttribute.HandlerType == Alrora.Core.HandlerType.OnBackgroundThread ? this.subscriberType : this.publisherType, EventSubscriptionAttribute.MatcherTypes);
                    Subscriptions.Add(Subscription);
                }
            }

            return Subscriptions;
        }

        /// <summary>
        /// 检查事件是否存在
        /// </summary>
        /// <param name="publisher">事件发布者实例</param>
        /// <param name="eventName">事件名称</param>
        /// <param name="eventInfo">事件信息</param>
        private static void CheckEventExists(object publisher, string eventName, EventInfo eventInfo)
        {
            if (eventInfo == null)
            {
                // The exception names the publisher's runtime type and the event name that was
                // requested.
                throw new PublisherEventNotFoundException(publisher.GetType(), eventName);
            }
        }
    }
}
