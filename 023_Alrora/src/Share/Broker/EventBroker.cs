/*
 * Wraps an Appccelerate event broker built with EventFactory behind IEventBroker and passes each
 * call straight through. Only Register is guarded: its failures are logged, not thrown, while
 * Unregister, Fire and Dispose let exceptions reach the caller.
 */
using System;
using Appccelerate.EventBroker;
using Alrora.Core;
using Alrora.Share.Logger;

namespace Alrora.Share.Broker
{
  public class EventBroker : IEventBroker
  {
    private static readonly Logger.Logger logger = LogManager.GetLogger("EventBroker");
    private readonly Appccelerate.EventBroker.EventBroker eventBroker = new Appccelerate.EventBroker.EventBroker(new EventFactory());

    public void Register(object item)
    {
        try
        {
            eventBroker.Register(item);
        }
        catch (Exception ex)
        {
            // A failed registration leaves the item unregistered but lets the caller continue. The
            // log names the item's full type and the exception chain.
            logger.ErrorFormat(Origin.Types, "Registering {0} failed: {1}", item.GetType().FullName, ex.GetExceptionChain(false));
        }
    }

    public void Unregister(object item)
    {
      eventBroker.Unregister(item);
    }

    public void Fire(string topic, object sender, EventArgs args)
    {
      eventBroker.Fire(topic, sender, (Appccelerate.EventBroker.HandlerRestriction)(-1), sender, args);
    }

    public void Dispose()
    {
      eventBroker.Dispose();
    }

    internal Appccelerate.EventBroker.EventBroker Instance => eventBroker;
  }
}
