/*
 * Disposable contract for purging old events and reporting notification errors through an event.
 */
using System;

namespace Alrora.Share.Broker
{
    public interface IDistributedEventBrokerManager : IDisposable
    {
        void PurgeOldEvents();
        event EventHandler<EventArgs> NotificationError;
    }
}
