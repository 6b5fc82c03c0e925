/*
 * Hands each message from a device to the repository that RepositoryProxyFactory selects by the
 * sender's device key, passing true and DataFormatType.Object as the last two arguments.
 */
using System;
using Alrora.Core;
using Alrora.Queue;
using System.Collections.Generic;

namespace Alrora.DataLayer
{
    public class PublicDataLayer : IDataLayer 
    {
        public void ForwardMessage(IMessageContext messageContext, Guid fromDeviceKey, IList<Guid> devicesToSendTo)
        {
            // The repository is looked up on every call, so which store gets the message depends
            // only on the sender's key.
            RepositoryProxyFactory
                .Instance
                .GetRepositoryByDeviceKey(fromDeviceKey)
                .ForwardMessage(messageContext, fromDeviceKey, devicesToSendTo, true, DataFormatType.Object);
        }

        /// <summary>
        /// Makes the same repository call, with the same arguments, as ForwardMessage.
        /// </summary>
        public void QueueMessage(IMessageContext messageContext, Guid fromDeviceKey, IList<Guid> devicesToSendTo)
        {
            RepositoryProxyFactory
                .Instance
                .GetRepositoryByDeviceKey(fromDeviceKey)
                .ForwardMessage(messageContext, fromDeviceKey, devicesToSendTo, true, DataFormatType.Object);
        }
    }
}
