/*
 * Splits an HL7 batch stream into messages by scanning an ArrayStream for MSH or BTS segments
 * after CR, LF or CRLF. Each MSH opens a StreamedMessage that stores only an offset into the
 * source. That message is yielded with its size when the next MSH or BTS appears, or at the end of
 * the stream. Bytes before the first MSH, when more than 10, become the batch header. A BTS closes
 * the current message and is skipped through its line end.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Alrora.Core.HL7;
using Alrora.Core.Internal.MessageReader;

namespace Alrora.Core.Internal
{
    public class HL7BatchMessageReader : IMessageReader
    {
        private readonly IStreamedMessageSource _source;
        private readonly int _bufferSize;
        /// <summary>
        /// Set at most once, the first time MSH or BTS is found with no open message past offset
        /// 10.
        /// </summary>
        private IMessage _batchMessage;
        private bool _enumeratorCalled;

        /// <summary>
        ///     Creates a new instance of the HL7BatchMessageReader class.
        /// </summary>
        public HL7BatchMessageReader(IStreamedMessageSource source)
            : this(source, 84000) { }

        /// <summary>
        ///     Creates a new instance of the HL7BatchMessageReader class.
        /// </summary>
        public HL7BatchMessageReader(IStreamedMessageSource source, int bufferSize)
        {
            _source = source;
            _bufferSize = bufferSize;
        }

        /// <summary>
        ///     Creates one or more message objects that are from the given stream.
        /// </summary>
        public HL7BatchMessageReader(Stream stream, MessageFraming framing, int bufferSize = 84000)
            : this(new StreamedMessageSource(stream, framing, false), bufferSize) { }

        /// <summary>
        /// Parses the header again on every access, and returns null when no header was stored.
        /// </summary>
        public HL7Message BatchHeaderHl7
        {
            get { return BatchHeader == null ? null : HL7Message.Create(BatchHeader.Data); }
        }

        public IMessage BatchHeader
        {
            get
            {
                // The flag is set inside the iterator body, which runs only on the first MoveNext.
                // Calling GetEnumerator alone is not enough.
                if (!_enumeratorCalled)
                    throw new System.Exception($"{nameof(GetEnumerator)} must be called before accessing this property.");
                return _batchMessage;
            }
        }

        [Obfuscation(Feature = "msil encryption", Exclude = false)]
        [Obfuscation(Feature = "control flow", Exclude = true)]
        public IEnumerable<IMessage> GetEnumerator()
        {
            _enumeratorCalled = true;
            // When a message holds no LF, its ContentState is set to DataContentState.Set as it is
            // yielded.
            bool has0x0A = false;
            StreamedMessage message = null;
            const byte newLine = (byte)'\n';
            const byte cr = (byte)'\r';
            // Keeps up to 10 consumed bytes when refilling. The indexer's look-ahead triggers
            // refills and returns -1 past the end, so short tails never match.
            var arrayStream = new ArrayStream(_source.Stream, _bufferSize, 10);

            for (int next; (next = arrayStream.ReadNext()) != -1; )
            {
                switch (next)
                {
                    case newLine:
                        if (message != null)
                            has0x0A = true;
                        goto case cr;
                    case cr:
                        int i = 0;
                        int startIndex = 0;
                        int ch1;
                        // For a line break, ch1 is the next byte, and startIndex counts 1 or 2
                        // line-end bytes. For example, "\r\nMSH" at offset 100 gives ch1 'M',
                        // startIndex 2, a message starting at 102 and i = 4.
                        if (char.IsControl((char)next))
                        {
                            startIndex = 1;
                            ch1 = arrayStream[++i];
                            // handle <CR><LF>
                            if (next == cr &&
                                ch1 == newLine)
                            {
                                if (message != null)
                                    has0x0A = true;
                                ch1 = arrayStream[++i];
                                ++startIndex;
                            }
                        }
                        else
                            ch1 = next;
                        int ch2 = arrayStream[++i];
                        int ch3 = arrayStream[++i];

                        bool isMsh = ch1 == 'M' && ch2 == 'S' && ch3 == 'H';
                        bool isBts = ch1 == 'B' && ch2 == 'T' && ch3 == 'S';
                        // If it's an HL7 Header message/record...
                        // OR 'BTS' is found
                        if (isMsh || isBts)
                        {
                            // Output/return the current message, keep reading the stream
                            if (message != null)
                            {
                                // A CR separator adds 1, so the message keeps the CR that ends its
                                // last segment. For example, a start at 102 and a CR at 500 gives
                                // a size of 399. LF or CRLF separators are excluded.
                                message.Size = (int)(arrayStream.Position - message.Position);
                                if (next == cr)
                                    ++message.Size;
                                if (!has0x0A)
                                    message.ContentState = DataContentState.Set;
                                // ArrayStream relies on the stream staying where its last refill
                                // left it. The consumer may move the shared source while the
                                // message is out, so the position is restored.
                                long arrayStreamPosition = arrayStream.Stream.Position;
                                yield return message;
                                if (arrayStream.Stream.Position != arrayStreamPosition)
                                    arrayStream.Stream.Position = arrayStreamPosition;
                            }

                            // Store this as the batch header (MSH segment starting the batch)
                            else if (_batchMessage == null && arrayStream.Position > 10)
                            {
                                // Covers bytes 0 up to the current break. For example, when the
                                // first MSH follows a break at offset 60, the header spans bytes 0
                                // to 59.
                                _batchMessage = new StreamedMessage(_source, 0, (int)arrayStream.Position);
                            }

                            // Read until CR or LF where 'BTS' should meet and end this method iteration
                            if (isBts)
                            {
                                // Consumes the BTS line through its terminator. A following "MSH"
                                // then starts with 'M' and is caught by the 'M' case.
                                for (; ; )
                                {
                                    next = arrayStream.ReadNext();
                                    if (next == -1 || next == cr || next == newLine)
                                        break;
                                }
                                message = null;
                                continue;
                            }

                            // A new HL7 message, reset for next incorrect CR formatting issue
                            message = new StreamedMessage(_source, arrayStream.Position + startIndex, 0);
                            // Resumes scanning after the segment name, so "MSH" is not matched
                            // again.
                            arrayStream.Move(i);
                            has0x0A = false;
                        }
                        break;
                    // 'M' is checked only outside a message, so an MSH at the stream start or
                    // after a BTS line needs no preceding break. Inside a message it is an
                    // ordinary byte.
                    case 'M':
                        if (message == null)
                            goto case cr;
                        break;
                }
            } // end iteration

            if (message != null)
            {
                // The last message runs to the final scanned offset, capped at the stream length.
                message.Size = (int)(arrayStream.Position > arrayStream.Stream.Length ? arrayStream.Stream.Length - message.Position : arrayStream.Position - message.Position);
                if (!has0x0A)
                    message.ContentState = DataContentState.Set;
                yield return message;
            }
        }
    }
}
