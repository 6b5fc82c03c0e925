/*
 * Carries event data for a changed value: the message that changed and the value it held before.
 * Both are set once in the constructor and are read-only to subscribers.
 */
using System;

namespace Alrora.Core.HL7
{
    public class ValueChangedEventArgs : EventArgs
    {
        private string previousValue;
        private IMessage message;
        
        public string PreviousValue
        {
            get { return previousValue; }
            private set { previousValue = value; }
        }

        public IMessage Message
        {
            get { return message; }
            private set { message = value; }
        }

        public ValueChangedEventArgs(IMessage message, string previousValue)
        {
            Message = message;
            PreviousValue = previousValue;
        }
    }
}
