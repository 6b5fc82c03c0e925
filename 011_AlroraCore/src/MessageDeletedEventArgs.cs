/*
 * Event data naming a removed message and the index it held; both are set once in the constructor.
 */
using System;

namespace Alrora.Core
{
    public class MessageDeletedEventArgs : EventArgs
    {
        private IMessage _message;
        private int _messageIndex;

        public IMessage Message
        {
            get => _message;
            private set => _message = value;
        }

        public int MessageIndex
        {
            get => _messageIndex;
            private set => _messageIndex = value;
        }

        /// <summary>
        /// The index comes before the message, the reverse of the property order.
        /// </summary>
        public MessageDeletedEventArgs(int index, IMessage m)
        {
            MessageIndex = index;
            Message = m;
        }
    }
}
