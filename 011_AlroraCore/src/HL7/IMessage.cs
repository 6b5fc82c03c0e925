using System.IO.MemoryMappedFiles;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Provides access to raw message data
    /// </summary>
    public interface IMessage : IMessageData
    {
        /// <summary>
        /// Sets the message data
        /// </summary>
        /// <param name="value">The new message data</param>
        void SetData(string value);

        /// <summary>
        /// Source of the message data; the shown members do not use it.
        /// </summary>
        StreamSource Source { get; }
    }
}
