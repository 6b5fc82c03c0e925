/*
 * Event data pairing a message with the value it had before a change, so handlers can compare the
 * old and new values. Both are fixed at construction.
 */
using System;

namespace Alrora.Core
{
    public class ValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the previous value, not the current one.
        /// </summary>
        private String _value;
        private IMessage _message;
        public String PreviousValue
        {
            get => _value;
            private set => _value = value;
        }

        public IMessage Message
        {
            get => _message;
            private set => _message = value;
        }

        public ValueChangedEventArgs(IMessage message, String previousValue)
        {
            Message = message;
            PreviousValue = previousValue;
        }
    }
}
