/*
 * Event data for a message context posted from one device to another, with all three values fixed
 * at construction and read-only afterwards.
 */
using System;

namespace Alrora.Core
{
    public class PostOnChannelEventArgs : EventArgs
    {
        public PostOnChannelEventArgs(IMessageContext messageContext, IDevice postedFromDevce, IDevice postedToDevice) {
            this.MessageContext = messageContext;
            this.PostedFromDevice = postedFromDevce;
            this.PostedToDevice = postedToDevice;
        }

        public IMessageContext MessageContext { get; private set; }
        public IDevice PostedFromDevice { get; private set; }
        public IDevice PostedToDevice { get; private set; }
    }
}
