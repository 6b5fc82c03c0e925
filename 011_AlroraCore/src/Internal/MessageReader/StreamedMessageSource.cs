using System.IO;
using Alrora.Core.HL7;

namespace Alrora.Core.Internal.MessageReader
{
    /// <summary>
    /// A plain stream read with a given framing; the message readers cut it into
    /// <see cref="StreamedMessage"/>s whose text is read back from here on demand.
    /// </summary>
    public class StreamedMessageSource : IStreamedMessageSource
    {
        private readonly bool _closeStream;

        /// <param name="stream">Readable, seekable stream holding the messages.</param>
        /// <param name="framing">Framing of the messages in the stream.</param>
        /// <param name="closeStream">True when Close also closes the stream.</param>
        public StreamedMessageSource(Stream stream, MessageFraming framing, bool closeStream)
        {
            Stream = stream;
            Framing = framing ?? MessageFraming.Default;
            _closeStream = closeStream;
        }

        public MessageFraming Framing { get; private set; }

        public Stream Stream { get; private set; }

        public byte[] GetRawMessageData(IMessage streamedMessage)
        {
            lock (Stream)
            {
                long position = Stream.Position;
                var data = new byte[streamedMessage.Size];
                Stream.Position = streamedMessage.Position;
                int read = 0, n;
                while (read < data.Length && (n = Stream.Read(data, read, data.Length - read)) > 0)
                    read += n;
                Stream.Position = position;
                return data;
            }
        }

        /// <summary>
        /// Decodes the message with the framing's encoding and replacements; line feeds in a
        /// message not marked as CR-only become segment terminators.
        /// </summary>
        public string GetMessageData(IMessage streamedMessage)
        {
            string text = Framing.Encoding.GetString(GetRawMessageData(streamedMessage));
            if (Framing.StringReplacement != null)
                Framing.StringReplacement.ForEach(r => text = r.Replace(text));
            var message = streamedMessage as StreamedMessage;
            if (message == null || (message.ContentState & DataContentState.Set) == 0)
                text = text.Replace("\r\n", "\r").Replace('\n', '\r');
            return text;
        }

        public void Close()
        {
            if (_closeStream)
                Stream.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
