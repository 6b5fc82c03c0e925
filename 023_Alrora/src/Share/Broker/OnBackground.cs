/*
 * Runs each subscriber handler on its own task so the publisher is not blocked. Kind reports the
 * handler as asynchronous. Handle wraps the subscriber call in a task, starts it and returns at
 * once. Failures inside the task go to the base class or the log and do not reach the publisher.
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
    /// Allows Appccelerate to setup a task for the Publish so that it can handle events
    /// in a background task when publisher asks for it.
    /// 
    /// </summary>
    public class OnBackground : EventBrokerHandlerBase
    {
        private static readonly ILogger _logger = LogManager.GetLogger(typeof(OnBackground));

        public override HandlerKind Kind
        {
            get
            {
                return HandlerKind.Asynchronous;
            }
        }

        public override void Handle(
            IEventTopicInfo eventTopic, 
            object subscriber, 
            object sender, 
            EventArgs e, 
            Appccelerate.EventBroker.Internals.Subscriptions.IDelegateWrapper delegateWrapper)
        {
            var task = new Task(() =>
            {
                try
                {
                    delegateWrapper.Invoke(subscriber, sender, e);
                }
                catch (System.Reflection.TargetInvocationException exception)
                {
                    // A TargetInvocationException wraps an exception thrown by the subscriber
                    // method itself, so it goes to the base class handling instead of the log.
                    this.HandleSubscriberMethodException(exception, eventTopic);
                }
                catch (Exception exception)
                {
                    _logger.ErrorFormat(5581, "Publish could not [OnBackground]  because {0}", exception.GetExceptionChain());
                }                
            });

            // Nothing keeps or waits on the task, so Handle returns as soon as the task is
            // started.
            task.Start();
            
        }
    }
}
