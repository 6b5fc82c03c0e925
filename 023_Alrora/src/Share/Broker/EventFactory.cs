/*
 * Two event broker factories that give the broker this project's EventInspector instead of the
 * standard one. One leaves handler types to the inspector's defaults, and the other passes the
 * types named OnPublisher and OnBackground.
 */
using Appccelerate.EventBroker.Factories;
using Appccelerate.EventBroker.Internals;
using Appccelerate.EventBroker.Internals.Inspection;

namespace Alrora.Share.Broker
{
    /// <summary>
    /// 应用程序级别的事件发布、订阅服务全局注入的工厂类
    /// </summary>
    public class EventFactory : StandardFactory
    {
        /// <summary>
        /// 创建事件监视器
        /// </summary>
        /// <returns>事件监视器</returns>
        public override IEventInspector CreateEventInspector()
        {
            return new EventInspector(ExtensionHost);
        }
    }


    /// <summary>
    /// 用于跨进程进行事件推送的全局工厂类
    /// </summary>
    public class DistributedEventFactory : StandardFactory
    {
        /// <summary>
        /// 创建事件监视器
        /// </summary>
        /// <returns>事件监视器</returns>
        public override IEventInspector CreateEventInspector()
        {
            // The types passed here decide which handler is used for foreground and for background
            // subscriptions.
            return new EventInspector(ExtensionHost, typeof(OnPublisher), typeof(OnBackground));
        }
    }
}
