using System;
using System.IO;

namespace Alrora.Core.Internal.MessageReader
{
    /// <summary>
    /// Represents an object that provides access to the message and current framing of a message.
    /// </summary>
    /// <remarks>
    /// Since an <see cref="IMessage"/> may be typed to contain a big message, this type provides a container to hold additional custom
    /// processing on the caller side without the need to derive from an <see cref="IMessageProcessor"/>.
    /// </remarks>
    public interface IStreamedMessageSource : IDisposable
    {
        /// <summary>
        /// Gets a value describing how the message data is framed.
        /// </summary>
        MessageFraming Framing { get; }

        /// <summary>
        /// Gets a text string representation of the message data.
        /// </summary>
        /// <remarks>
        /// This method should only be used if the message data is structured text.
        /// </remarks>
        /// <param name="streamedMessage">The message within which to look for the string.</param>
        /// <returns>A string containing the message data.</returns>
        string GetMessageData(IMessage streamedMessage);

        /// <summary>
        /// Gets a raw byte[] representation of the message data in the stream.
        /// </summary>
        /// <param name="streamedMessage">The message within which to look for the string.</param>
        /// <returns>A byte[] containing the message data within the stream.</returns>
        byte[] GetRawMessageData(IMessage streamedMessage);

        /// <summary>
        /// Gets a reference to the underlying stream.
        /// </summary>
        /// <returns>A <see cref="Stream" /> containing the message data.</returns>
        /// <remarks>
        /// This API should <b>only</b> be used for very large messages. In such a case it may be useful to
        /// handle processing of the stream outside the calling processor implementation context. In this case,
        /// the processor should send a reference to a file with the streamed message data to post-message processing,
        /// and the post-message processing task may open and read an existing file bound to a stream.
        /// It is the caller's responsibility to flush and close the underlying file/impl/caller stream.
        /// </remarks>
        Stream Stream { get; }

        /// <summary>
        /// Releases read resources.
        /// </summary>
        /// <remarks>
        /// <para>
        /// After calling this method, caller can call methods that relate to data streaming.
        /// </para>
        /// <para>
        /// If this method is not called, the last streamMessage instance and its related streamMessageSource will be kept in 
        /// memory until the next streamed message is read.
        /// </para>
        /// </remarks>
        void Close();
    }
}
