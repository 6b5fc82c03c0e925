/*
 * Runs a subscriber handler on a task and blocks the publishing thread until the handler finishes
 * or ten seconds pass, which is why Kind reports it as synchronous. Subscriber exceptions are
 * passed to the base class or logged inside the task. A timeout is logged with the topic URI and
 * the serialized event arguments.
 */
using System;
using System.Threading.Tasks;
using Appccelerate.Events;
using Appccelerate.EventBroker;
using Appccelerate.EventBroker.Handlers;
using Alrora.Core;
using Alrora.Share.Logger;

namespace Alrora.Share.Broker
{
    /// <summary>
    /// Allows Appccelerate to run the handling of a Publish in a task while the publisher
    /// waits for it, up to a timeout.
    /// 
    /// </summary>
    public class OnPublisher : EventBrokerHandlerBase
    {
        private static readonly ILogger _logger = LogManager.GetLogger(typeof(OnPublisher));

        public override HandlerKind Kind
        {
            get
            {
                return HandlerKind.Synchronous;
            }
        }

        public override void Handle(
            IEventTopicInfo eventTopic, 
            object subscriber, 
            object sender, 
            EventArgs e, 
            Appccelerate.EventBroker.Internals.Subscriptions.IDelegateWrapper delegateWrapper)
        {
            // The check runs before any task is created, so a missing wrapper fails on the
            // publisher's own thread.
            Appccelerate.Ensure.ArgumentNotNull(delegateWrapper, "delegateWrapper cannot be null");
            var task = new Task(() =>
            {
                try
                {
                    delegateWrapper.Invoke(subscriber, sender, e);
                }
                catch (System.Reflection.TargetInvocationException exception)
                {
                    this.HandleSubscriberMethodException(exception, eventTopic);
                }
                catch (Exception exception)
                {
                    _logger.ErrorFormat(5582, "Publish could not [OnPublisher]  because {0}", exception.GetExceptionChain());
                }                
            });

            task.Start();
            var timeout = 10000; //10 seconds

            // Wait returns false after 10000 ms but does not cancel the task, so the subscriber
            // may keep running after Handle has returned.
            var success = task.Wait(timeout);

            if(!success)
            {
                _logger.ErrorFormat(5583, "OnPublisher Subscriber {0}) Timeout( Info{1} )", eventTopic.Uri, e.Serialize());
            }

            
        }
    }
}
