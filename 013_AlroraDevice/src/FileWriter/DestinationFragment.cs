/*
 * Holds a text fragment and a function that computes its replacement from a string, time and
 * message context.
 */
namespace Alrora.Device.FileWriter
{
    using System;

    using Alrora.Core;

    internal class DestinationFragment
    {
        public string Fragment { get; set; }

        public Func<string, DateTime, IMessageContext, string> ReplacementFunction { get; set; }
    }
}
