using System;

namespace Alrora.Core.HL7.Communication
{
    /// <summary>
    /// Thrown when a continuation message cannot be joined to the messages received before it.
    /// </summary>
    [Serializable]
    public class InvalidContinuationStateException : Exception
    {
        public InvalidContinuationStateException(string message) : base(message)
        {
        }
    }
}
