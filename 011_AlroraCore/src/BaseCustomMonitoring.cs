using System.Collections.Concurrent;

using System.Windows;
using System.Threading.Tasks;

namespace Alrora.Core
{
  /// <summary>
  /// The base class for custom device code is loaded when the device plugin is started and the device states are changing.
  /// </summary>
  public abstract class BaseCustomMonitoring : BaseCustomClassWithKeyValuePairs, IBaseCustomCode, IStartable
  {
    /// <summary>
    /// Reference stored by the device plugin. It's the access method to acquire logger and get device properties.
    /// The property is set by the devicefactory. Is is not intiaizled in the base class to make it more obvious custom device code authors
    /// that they may not use it in thier constructor.
    /// </summary>
    public IMessageChannelDevice MessageChannel { get; set; }

    /// <summary>
    /// Called by the device plugin to start recieving device state events
    /// </summary>
    public virtual void Start()
    {
    }

    /// <summary>
    /// Called by the device plugin to stop recieving device state events
    /// </summary>
    public virtual void Stop()
    { 
    }

    /// <summary>
    /// Called when a state change has occured
    /// </summary>
    /// <param name="arg">Event arguments, containing the group stats</param>
    /// <param name="token">Cancellation token</param>
    /// <returns>Task</returns>
    public abstract Task OnStateChangedAsync(StateChangedEventArgs arg, System.Threading.CancellationToken token);
 
    /// <summary>
    /// Write a alert to the logger
    /// </summary>
    /// <param name="eventSeverity">Serverity for the custom message</param>
    /// <param name="alert">Message</param>
    public void WriteAlert(EventSeverity eventSeverity, string alert)
    {
      // MessageChannel is set by the factory after construction. Calling this from a constructor,
      // or before the factory assigns it, throws NullReferenceException.
      MessageChannel.Logger.Write(eventSeverity, alert);
    }
  }
}
