using System;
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
    ///     This <see cref="StreamedMessage" /> class supports reading a file that contains one to many HL7 messages.
    ///     It is forward-only and does not have tracking to return to a previous message.
    ///     If the HL7 is embedded inside of an XML string, the processor element will escape
    ///     the HL7 message's carriage returns (0x0D) and it should be written that way. The connector needs to un-escape
    ///     the message
    ///     upon transport.
    /// </summary>
    public class HL7MessageReader : IMessageReader
    {
        private readonly IStreamedMessageSource _source;
        private readonly int _bufferSize;


        /// <summary>
        ///     Creates a new instance of the HL7MessageReader class.
        /// </summary>
        public HL7MessageReader(IStreamedMessageSource source)
            : this(source, 84000) { }

        /// <summary>
        ///     Creates a new instance of the HL7MessageReader class.
        /// </summary>
        public HL7MessageReader(IStreamedMessageSource source, int bufferSize)
        {
            _source = source;
            _bufferSize = bufferSize;
            SupportsMultipleEncodingCharactersPerFile = true;
        }

        public bool SupportsMultipleEncodingCharactersPerFile
        {
            get;
            set;
        }

        [Obfuscation(Feature = "msil encryption", Exclude = false)]
        [Obfuscation(Feature = "control flow", Exclude = true)]
        public IEnumerable<IMessage> GetEnumerator()
        {
            // Set when a line feed is seen inside the current message; a message that ends without
            // one is marked DataContentState.Set.
            bool has0x0A = false;
            int fieldSeparator = 0;
            StreamedMessage message = null;
            const byte newLine = (byte)'\n';
            const byte cr = (byte)'\r';
            // The 10 bytes of read-behind keep the bytes just before the cursor after a refill, so
            // a segment name that straddles two buffer loads can still be inspected.
            var arrayStream = new ArrayStream(_source.Stream, _bufferSize, 10);

            for (int next; (next = arrayStream.ReadNext()) != -1; )
            {
                switch (next)
                {
                    // A line feed is treated like a carriage return so that LF-only and CR+LF
                    // files split on the same segment starts.
                    case newLine:
                        if (message != null)
                            has0x0A = true;
                        goto case cr;

                    // 0x0B and 0x1C are the MLLP start and end bytes, so framed input is split on
                    // the same boundaries as plain files.
                    case 0x0B:
                    case cr:
                    case 0x1C:
                        int i = 0;
                        int startIndex = 0;
                        int ch1;
                        // The cursor sits on a control byte, so the segment name starts one byte
                        // later; startIndex counts the bytes to skip so the new message starts at
                        // the first letter of the name.
                        if (char.IsControl((char)next))
                        {
                            ++startIndex;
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
                        int ch4 = arrayStream[++i];

                        // Lookahead reads past the end of data return -1, which never matches a
                        // name letter, so a truncated tail is simply not a header.
                        var isValidSegment = true;
                        //http://www.hl7.org.au/resources/ResourceDocs/FixedWidthConformanceProfileVers02.htm
                        bool isMsh = ch1 == 'M' && ch2 == 'S' && ch3 == 'H';
                        bool isBsh = ch1 == 'B' && ch2 == 'H' && ch3 == 'S';
                        bool isBts = ch1 == 'B' && ch2 == 'T' && ch3 == 'S';
                        if ((isMsh || isBsh || isBts) && !char.IsLetterOrDigit((char)ch4))
                        {
                            // 1) if a second message header comes in, new fieldSeparator needs to replace existing
                            // 2) if the original messageSeparator was detected in a later occurrance, the second field separator truncated the HL7 payload
                            int tempFieldSeparator = (SupportsMultipleEncodingCharactersPerFile || fieldSeparator == 0) ? ch4 : fieldSeparator;

                            int end = 0;
                            if (ch4 == tempFieldSeparator)
                            {
                                // The encoding characters must hold a second copy of the separator
                                // within six bytes, with no letter or digit before it, for example
                                // "MSH|^~\&|". Without that the bytes are not taken as a header.
                                for (int n = i + 1; n < i + 7; n++)
                                {
                                    int ch = arrayStream[n];
                                    if (ch == ch4)
                                    {
                                        end = n;
                                        break;
                                    }
                                    if (char.IsLetterOrDigit((char)ch))
                                        break;
                                }
                                if (end > 0)
                                {
                                    fieldSeparator = tempFieldSeparator;

                                    if (message != null)
                                    {
                                        // The previous message ends just before this header; a CR
                                        // that ends it is counted in its size.
                                        message.Size = (int)(arrayStream.Position - message.Position);
                                        if (next == cr)
                                            ++message.Size;
                                        if (!has0x0A)
                                            message.ContentState = DataContentState.Set;
                                        // The consumer may read the source stream while the
                                        // message is yielded, so the position is saved here and
                                        // restored before scanning resumes.
                                        long arrayStreamPosition = arrayStream.Stream.Position;
                                        yield return message;
                                        if (arrayStream.Stream.Position != arrayStreamPosition)
                                            arrayStream.Stream.Position = arrayStreamPosition;
                                    }
                                    // BTS closes the batch, so no message is opened after it; the
                                    // message starts at the segment name, after the skipped
                                    // control bytes.
                                    message = isBts ? null : new StreamedMessage(_source, arrayStream.Position + startIndex, 0);
                                    arrayStream.Move(end);
                                    has0x0A = false;
                                    continue;
                                }
                            }
                            isValidSegment = false;
                        }
                        if (message != null)
                        {
                            if (isValidSegment)
                            {
                                // trim out invalid 'Z' segments
                                if (char.IsLetterOrDigit((char)ch4) &&
                                    ch1 == (int)'Z')
                                    ch4 = (char)arrayStream[++i];

                                // A segment needs a letter followed by two letters or digits, then
                                // the field separator or CR; anything else ends the current
                                // message.
                                isValidSegment = char.IsLetter((char)ch1) && char.IsLetterOrDigit((char)ch2) && char.IsLetterOrDigit((char)ch3) &&
                                                 (ch4 == fieldSeparator || ch4 == cr);
                            }
                            if (isValidSegment)
                                arrayStream.Move(i);
                            else
                            {
                                message.Size = (int)(arrayStream.Position - message.Position);
                                if (next == cr)
                                    ++message.Size;
                                if (!has0x0A)
                                    message.ContentState = DataContentState.Set;
                                long arrayStreamPosition = arrayStream.Stream.Position;
                                yield return message;
                                if (arrayStream.Stream.Position != arrayStreamPosition)
                                    arrayStream.Stream.Position = arrayStreamPosition;
                                message = null;
                            }
                        }
                        break;
                    // These bytes can begin a header when no message is open, so they take the
                    // same check as a line break.
                    case 0x3c:
                    case 0x3e:
                    case 'M':
                    case 'B':
                        if (message == null)
                            goto case cr;
                        break;
                }
            }

            // At the end of the stream the Position can run past Length, so the size is clamped to
            // Length.
            if (message != null)
            {
                message.Size = (int)(Math.Min(arrayStream.Position, arrayStream.Stream.Length) - message.Position);
                if (!has0x0A)
                    message.ContentState = DataContentState.Set;
                yield return message;
            }    
        }
    }
}
