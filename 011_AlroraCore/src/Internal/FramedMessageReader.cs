using System.Collections.Generic;
using System.Reflection;
using Alrora.Core.HL7;
using Alrora.Core.Internal.MessageReader;

namespace Alrora.Core.Internal
{
    /// <summary>
    ///     To improve performance of file processing and reduce memory consumed this <see cref="StreamedMessage" /> class will
    ///     read the files in small chunks rather than attempting to read the whole file at once.  This
    ///     This class was designed so that a file with one message to many messages can be handled by the same
    ///     file reader.  With the exception of RFH Addressing, the connectors are not intended to do
    ///     any field-level manipulation.
    ///     This <see cref="StreamedMessage" /> class supports reading a file that contains one to many messages.
    ///     It is forward-only and does not have tracking to return to a previous message.
    /// </summary>
    public class FramedMessageReader : IMessageReader
    {
        private readonly IStreamedMessageSource _source;
        private readonly int _bufferSize;


        /// <summary>
        ///     Creates a new instance of the FramedMessageReader class.
        /// </summary>
        public FramedMessageReader(IStreamedMessageSource source)
            : this(source, 84000) { }

        /// <summary>
        ///     Creates a new instance of the FramedMessageReader class.
        /// </summary>
        public FramedMessageReader(IStreamedMessageSource source, int bufferSize)
        {
            _source = source;
            _bufferSize = bufferSize;
        }

        /// <summary>
        /// A trailer is only used when both a preamble and an end frame are configured; otherwise
        /// messages are split only at each preamble.
        /// </summary>
        public IEnumerable<IMessage> GetEnumerator()
        {
            if (_source.Framing.Preamble.Length != 0 && _source.Framing.EndFrameBytes.Length != 0)
                return GetEnumeratorPreambleAndTrailer();
            return GetEnumeratorPreambleNoTrailer();
        }

        [Obfuscation(Feature = "msil encryption", Exclude = false)]
        [Obfuscation(Feature = "control flow", Exclude = true)]
        public IEnumerable<IMessage> GetEnumeratorPreambleAndTrailer()
        {
            var arrayStream = new ArrayStream(_source.Stream, _bufferSize, 10);
            StreamedMessage message = null;

            var framing = _source.Framing;
            // Only the first preamble byte is compared on each step, and the other bytes are
            // checked only when it matches.
            int preambleStart = framing.Preamble[0];
            int trailerStart = framing.EndFrameBytes[0];

            for (int next; (next = arrayStream.ReadNext()) != -1; )
            {
                // While no message is open, only the preamble is searched for, so trailer bytes
                // between frames are ignored.
                if (message == null) { 
                if (next == preambleStart)
                {
                    // Check if the remaining bytes in the preambles match
                    bool foundStart = true;
                    for (int i = 1; i < framing.Preamble.Length; i++)
                    {
                        if (arrayStream[i] != framing.Preamble[i])
                        {
                            foundStart = false;
                            break;
                        }
                    }

                    if (foundStart)
                    {
                        // The message starts at the preamble, shifted by the start frame length
                        // when one is set, so the frame bytes are left out of the payload.
                        message = new StreamedMessage(_source, arrayStream.Position, 0);
                        if (framing.StartFrameBytes.Length != 0)
                            // Add the remaining bytes of the start frame
                            message.Position += framing.StartFrameBytes.Length;
                        // Skipping the preamble keeps its own bytes from being matched again.
                        arrayStream.Move(framing.Preamble.Length);
                    }
                }
                }
                // we have a partial message (ie. it's a stream of unknown length)
                else 
                    // if its a trailer
                    if (next == trailerStart)
                    {
                        // Check if the remaining bytes in the trailer match
                        bool foundEnd = true;
                        for (int i = 1; i < framing.EndFrameBytes.Length; i++)
                        {
                            if (arrayStream[i] != framing.EndFrameBytes[i])
                            {
                                foundEnd = false;
                                break;
                            }
                        }

                        if (foundEnd)
                        {
                            // The size stops before the trailer, so the end frame bytes are not
                            // part of the message.
                            message.Size = (int)(arrayStream.Position - message.Position);
                            long arrayStreamPosition = arrayStream.Stream.Position;
                            yield return message;
                            if (arrayStream.Stream.Position != arrayStreamPosition)
                                arrayStream.Stream.Position = arrayStreamPosition;
                            message = null;
                        }
                    }
             
            } // end iteration

            // A frame with no trailer before end of stream runs to the end of the stream.
            if (message != null)
            {
                message.Size = (int)(arrayStream.Stream.Length - message.Position);
                yield return message;
            }
        }

        [Obfuscation(Feature = "msil encryption", Exclude = false)]
        [Obfuscation(Feature = "control flow", Exclude = true)]
        public IEnumerable<IMessage> GetEnumeratorPreambleNoTrailer()
        {
            var arrayStream = new ArrayStream(_source.Stream, _bufferSize, 10);
            StreamedMessage message = null;

            var framing = _source.Framing;
            int preambleStart = framing.Preamble[0];

            for (int next; (next = arrayStream.ReadNext()) != -1; )
            {
                if (next == preambleStart)
                {
                    // Check if the remaining bytes in the preambles match
                    bool foundStart = true;
                    for (int i = 1; i < framing.Preamble.Length; i++)
                    {
                        if (arrayStream[i] != framing.Preamble[i])
                        {
                            foundStart = false;
                            break;
                        }
                    }

                    if (foundStart)
                    {
                        // Each new preamble ends the previous message right where the preamble
                        // starts.
                        if (message != null)
                        {
                            message.Size = (int)(arrayStream.Position - message.Position);
                            long arrayStreamPosition = arrayStream.Stream.Position;
                            yield return message;
                            if (arrayStream.Stream.Position != arrayStreamPosition)
                                arrayStream.Stream.Position = arrayStreamPosition;
                        }

                        message = new StreamedMessage(_source, arrayStream.Position, 0);
                        if (framing.StartFrameBytes.Length != 0)
                            // Add the remaining bytes of the start frame
                            message.Position += framing.StartFrameBytes.Length;

                        arrayStream.Move(framing.Preamble.Length);
                    }
                }
            } // end iteration

            if (message != null)
            {
                message.Size = (int)(arrayStream.Stream.Length - message.Position);
                yield return message;
            }
        }
    }
}
