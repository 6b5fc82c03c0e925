/*
 * Event data carrying the new text of an expression after it changes.
 */
using System;

namespace Alrora.Device
{
    public class ExpressionTextChangedEventArgs : EventArgs
    {
        public ExpressionTextChangedEventArgs(string newText)
        {
            NewText = newText;
        }

        public string NewText { get; private set; }
    }
}
