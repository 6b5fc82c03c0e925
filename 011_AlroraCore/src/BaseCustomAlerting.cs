/*
 * Base for custom alert handlers. Every hook is an empty virtual, and MessageChannel is a settable
 * property available to subclasses.
 */
using Alrora.Core;

namespace Alrora.Core
{
    public class BaseCustomAlerting : BaseCustomClassWithKeyValuePairs, IBaseCustomCode, IStartable
    {
        public IMessageChannelDevice MessageChannel { get; set; }

        public virtual void OnAlertReceived(AlertReceivedEventArgs arg) { }
        public virtual void Start() { }
        public virtual void Stop() { }
    }
}
