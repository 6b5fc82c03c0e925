using System;
using Alrora.Core;

namespace Alrora.Device.FileWriter
{
    /// <summary>
    /// One token of a file name template: literal text (no CodeFunction) or a code whose function
    /// produces the text from the token name, the current time and the message.
    /// </summary>
    public class DateCode
    {
        public string Name { get; set; }

        public Func<string, DateTime, IMessageContext, string> CodeFunction { get; set; }
    }
}
