/*
 * Forwards registration, unregistration, firing and disposal unchanged to one Appccelerate event
 * broker built with DistributedEventFactory. Unlike EventBroker in this namespace, a failing
 * Register passes its exception to the caller.
 */
using System;
using Appccelerate.EventBroker;
using Alrora.Core;
using Alrora.Share.Logger;

namespace Alrora.Share.Broker
{
  public class DistributedEventBroker : IEventBroker
  {
    private readonly Appccelerate.EventBroker.EventBroker eventBroker = new Appccelerate.EventBroker.EventBroker(new DistributedEventFactory());

    public void Register(object item)
    {
      eventBroker.Register(item);
    }

    public void Unregister(object item)
    {
      eventBroker.Unregister(item);
    }

    public void Fire(string topic, object sender, EventArgs args)
    {
      eventBroker.Fire(topic, sender, (Appccelerate.EventBroker.HandlerRestriction)(-1), sender, args);
    }

    /// <summary>
    /// Lets code in this assembly reach the wrapped broker directly.
    /// </summary>
    internal Appccelerate.EventBroker.EventBroker EventBroker => eventBroker;

    public void Dispose()
    {
      eventBroker.Dispose();
    }
  }
}
