/*
 * Contract for registering objects and firing named-topic events with a sender and arguments.
 */
using System;

namespace Alrora.Share.Broker
{
    public interface IEventBroker : IDisposable
    {
        void Register(object item);

        void Unregister(object item);

        void Fire(string topic, object sender, EventArgs args);
    }
}
