using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alrora.Core
{
    /// <summary>
    /// Provides an interface to forward a message to another device.
    /// </summary>
    /// <remarks>
    /// The forwarder will not durably queue a message for retries if it cannote be delivered to the target device(s).
    /// </remarks>
    public interface IMessageForwarder
    {
        /// <summary>
        /// Forwards an existing messageContext from one device to another.
        /// </summary>
        /// <param name="messageContext">An existing <see cref="IMessageContext"/> that contains the entire message body to be delivered.</param>
        /// <param name="fromDeviceKey">The unique device key of the device from which the message originally arrived.</param>
        /// <param name="devicesToSendTo">A list containing one or more device unique identifiers that should receive a copy of the message.</param>
        Task ForwardMessageAsync(IMessageContext messageContext, Guid fromDeviceKey, IList<Guid> devicesToSendTo);
    }
}
