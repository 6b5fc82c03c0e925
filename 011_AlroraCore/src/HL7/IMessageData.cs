namespace Alrora.Core.HL7
{
    /// <summary>
    /// Provides access to raw message data
    /// </summary>
    public interface IMessageData
    {
        /// <summary>
        /// Reports whether the message has been modified
        /// </summary>
        bool Modified { get; }
        
        /// <summary>
        /// Gets the message data as a UTF16 string
        /// </summary>
        string Data { get; }

        /// <summary>
        /// Gets the message data as a UTF8 encoded byte array
        /// </summary>
        byte[] RawData { get; }

        /// <summary>
        /// Gets the position of the message in the source file or stream
        /// </summary>
        long Position { get; }

        /// <summary>
        /// Gets the size of the message data
        /// </summary>
        int Size { get; }
    }
}
