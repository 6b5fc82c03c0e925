/*
 * Carries a list of message contexts to event handlers, returning the same list reference it was
 * constructed with.
 */
using System;
using System.Collections.Generic;
using Alrora.Core;

namespace Alrora.Device
{
    public class BeforeProcessMessagesEventArgs : EventArgs 
    {
        private readonly IList<IMessageContext> _messages;
        public BeforeProcessMessagesEventArgs(IList<IMessageContext> messages)
        {
            _messages = messages;
        }

        public IList<IMessageContext> Messages
        {
            get { return _messages; }
        }
    }
}
