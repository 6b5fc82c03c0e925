/*
 * Splits a readable, seekable stream of HL7 text into message records, each holding only a
 * position and a size, and reads each message's bytes back on demand. Load chooses a framing: it
 * probes each auto-open common framing for one message and rejects candidates whose text holds a
 * second MSH header, otherwise it uses the default. LoadMessages then passes the work to a binary
 * MSH-header scan (default or strict) or to a framing-based scanner, and these fill the shared
 * _messages list. The public read, write, load and refresh methods lock on the stream, because
 * each one sets the single shared Position before reading or writing. Appends and loads record the
 * stream length in _lastLen, so LoadNewMessages can tell no change, shrinking or growth apart and
 * rescan only from the last message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Alrora.Core.HL7;
using Alrora.Core.Internal.MessageReader;

namespace Alrora.Core
{
    /// <summary>
    /// Defines a source of messages.
    /// </summary>
    public class StreamSource : IMessageSource, IStreamedMessageSource, IDisposable
    {
        /// <summary>
        /// Maximum size of a single buffer used for parsing.
        /// </summary>
        private const int MaxBufferSize = 200 * 1024;

        /// <summary>
        /// Text an HL7 message starts with when it uses the standard separator and encoding
        /// characters. Load drops a probed framing whose first message contains this text again
        /// after its own first nine characters.
        /// </summary>
        private const string HL7_MSH_START = "MSH|^~\\&|";
        /// <summary>
        /// Shared instance over an empty, read-only memory stream with the default framing, built
        /// in the static constructor.
        /// </summary>
        public static readonly StreamSource Empty;
        /// <summary>
        /// Cached display name. Null means Description derives it from Path again on the next read.
        /// </summary>
        private string _description;
        /// <summary>
        /// Set once by Close. Afterwards the read methods return empty data and LoadNewMessages
        /// reports no change.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Zero or negative means no explicit end. EndOffset then reports the stream's current
        /// length, so the end follows a growing stream.
        /// </summary>
        private long _endOffset;
        /// <summary>
        /// Stream length after the latest load or append. LoadNewMessages compares it with the
        /// current length to choose between no change, a full reload after shrinking, and an
        /// incremental rescan.
        /// </summary>
        private long _lastLen;

        /// <summary>
        /// The underlying stream holding messages.
        /// </summary>
        protected Stream _stream;

        /// <summary>
        /// Keeps track of the message detection mode.
        /// </summary>
        private MessageDetectionMode _messageDetectionMode;

        /// <summary>
        /// Collection this message belongs to.
        /// </summary>
        private MessageCollection _owner;

        /// <summary>
        /// The loaded messages.
        /// </summary>
        private List<IMessage> _messages = new List<IMessage>(0);

        /// <summary>
        /// Backs MaximumMessagesToLoad, which the one-argument Load passes as its limit. The
        /// constructor sets it to Int32.MaxValue.
        /// </summary>
        private int _maximumMessageToLoad;

        /// <summary>
        /// Backs MaximumPreambleSize. The constructor sets it to 5 * 1024 * 1024 = 5,242,880 bytes.
        /// </summary>
        private int _maxPreamble;

        /// <summary>
        /// Default start for the Load overloads that take no offset. The constructor sets it to
        /// zero.
        /// </summary>
        private long _startOffset;

        /// <summary>
        /// Enables strict detection mode. The default is false.
        /// </summary>
        private static bool _strictDetectionMode;

        /// <summary>
        /// Separators used for splitting the text stream.
        /// </summary>
        private static readonly string[] Separators;

        /// <summary>
        /// Initializes the StreamSoruce class.
        /// </summary>
        static StreamSource()
        {
            // The empty source gets an explicit framing, so loading it skips the framing probe in
            // Load.
            Empty = new StreamSource(String.Empty, new MemoryStream(new byte[0], false))
            {
                Framing = MessageFraming.Default
            };

            // The two-character pair comes first because String.Split tries the separators in
            // order at each position. With "\r" first, a "\r\n" ending would split twice and add
            // an empty line.
            Separators = new[] { "\r\n", "\n", "\r" };
        }

        /// <summary>
        /// Creates a new instance of StreamSource class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="stream">The stream.</param>
        public StreamSource(string path, Stream stream)
            : this(path, stream, DateTime.MinValue)
        {
        }

        /// <summary>
        /// Creates a new instance of StreamSource class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="stream"></param>
        /// <param name="createdDateTime">Creation date and time.</param>
        public StreamSource(string path, Stream stream, DateTime createdDateTime)
        {
            LoadErrors = new List<string>(0);

            // Loading and reading set Position directly, so the stream must support both seeking
            // and reading. Any other stream is rejected here rather than failing in the middle of
            // a load.
            if (!(stream.CanSeek && stream.CanRead))
                throw new ArgumentException("Stream must be readable and seekable");

            _stream = stream;
            Path = path;
            CreatedDateTime = createdDateTime;

            // Without an explicit time, a path that names an existing file supplies that file's
            // creation time. Otherwise CreatedDateTime stays DateTime.MinValue.
            if (CreatedDateTime == DateTime.MinValue && File.Exists(path))
            {
                CreatedDateTime = File.GetCreationTime(path);
            }

            // A zero end offset makes EndOffset track the stream length. A zero start offset makes
            // the default loads begin at the first byte.
            _endOffset = StartOffset = 0;
            MaximumMessagesToLoad = Int32.MaxValue;
            _maxPreamble = 5 * 1024 * 1024;
        }

        /// <summary>
        /// Gets or sets the collection this message belongs to.
        /// </summary>
        public MessageCollection Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                // A non-null owner turns Dispose into a no-op, so the stream is then released only
                // through Close.
                _owner = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of messages to load. Can be used to limit loading.
        /// </summary>
        public int MaximumMessagesToLoad
        {
            get
            {
                return _maximumMessageToLoad;
            }
            set
            {
                // Values below one are not rejected. Each scanner compares the count only after
                // adding a message, so it still returns the first message it finds.
                _maximumMessageToLoad = value;
            }
        }

        /// <summary>
        /// Detects the maximum size of a single preamble part.
        /// </summary>
        private int MaximumPreambleSize
        {
            get
            {
                return _maxPreamble;
            }
            set
            {
                _maxPreamble = value;
            }
        }

        /// <summary>
        /// Gets or sets the offset to start loading from.
        /// </summary>
        public long StartOffset
        {
            get
            {
                return _startOffset;
            }
            set
            {
                _startOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets the offset to end loading at.
        /// </summary>
        public long EndOffset
        {
            get
            {
                // Evaluated on every read, so with no explicit end the limit is the length at that
                // moment. Each scanner captures this value once, when it starts.
                return _endOffset <= 0 ? _stream.Length : _endOffset;
            }
            set
            {
                // Setting zero or a negative value brings back the length-tracking behaviour.
                _endOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if strict detection mode should be used. Can increase processing time for large files.
        /// </summary>
        public static bool UseStrictDetectionMode
        {
            get
            {
                return _strictDetectionMode;
            }
            set
            {
                // Static, so it affects every instance. It only picks the scan used for the
                // one-message probe under default framing. Later loads reuse the mode that probe
                // recorded.
                _strictDetectionMode = value;
            }
        }

        /// <summary>
        /// Gets the load errors.
        /// </summary>
        public IList<string> LoadErrors { get; private set; }

        /// <summary>
        /// Gets or sets a string describing the message source.
        /// </summary>
        public string Description
        {
            get
            {
                if (_description == null)
                {
                    // Takes the text after the last platform separator. Example with '/' as
                    // separator: "/data/in/a.hl7" gives i = 8 + 1 = 9 and the substring "a.hl7".
                    // When Path has no separator, i is 0 and Path.GetFileName decides.
                    int i = Path.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1;
                    _description = i > 0 ? Path.Substring(i, Path.Length - i) : System.IO.Path.GetFileName(Path);
                }

                return _description;
            }

            set
            {
                // Assigning null makes the getter derive the name from Path again.
                _description = value;
            }
        }

        /// <summary>
        /// Gets the underlying stream.
        /// </summary>
        public Stream Stream
        {
            get
            {
                // Every read and scan here sets Position itself before using this stream. Callers
                // therefore cannot rely on Position after any call.
                return _stream;
            }
        }

        /// <summary>
        /// Gets or sets the path, that is either a file name or blob id.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets the message framing.
        /// </summary>
        public MessageFraming Framing { get; set; }

        /// <summary>
        /// Gets the created data time.
        /// </summary>
        public DateTime CreatedDateTime { get; private set; }

        /// <summary>
        /// Gets the messages in this stream.
        /// </summary>
        public IList<IMessage> Messages
        {
            get
            {
                // Returns the live list, not a copy. Loads clear and refill it in place,
                // WriteMessage appends to it, and after Close it is null.
                return _messages;
            }
        }

        /// <summary>
        /// Disposes the message source.
        /// </summary>
        public void Dispose()
        {
            // A source that belongs to a collection is left open here and is released only through
            // an explicit Close.
            if (Owner == null)
                Close();
        }

        /// <summary>
        /// Closes the source.
        /// </summary>
        public virtual void Close()
        {
            // The guard makes repeated calls close the stream only once.
            if (!_disposed)
            {
                // After this, Messages returns null. The read methods never touch the list,
                // because they check _disposed first.
                _messages = null;
                _disposed = true;
                _stream.Close();
            }
        }

        /// <summary>
        /// Gets the raw message data.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>The raw data.</returns>
        public byte[] GetRawMessageData(IMessage message)
        {
            // Locking the stream keeps the seek and the read together. Another thread's read, load
            // or append cannot move Position between them.
            lock (_stream)
            {
                return GetRawMessageDataUnsafe(message);
            }
        }

        /// <summary>
        /// Gets the message data.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>Message data.</returns>
        public virtual string GetMessageData(IMessage message)
        {
            // Takes the same lock as the raw read. Decoding and line-end handling also run inside
            // it, because they may update the message's content state.
            lock (_stream)
            {
                return GetMessageDataUnsafe(message);
            }
        }

        /// <summary>
        /// Reads the raw message data without locking the stream.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>The raw data.</returns>
        private byte[] GetRawMessageDataUnsafe(IMessage message)
        {
            // A closed source yields an empty array instead of touching the closed stream.
            if (_disposed)
                return new byte[0];

            // Reads Size bytes starting at the message's recorded Position. Both values come from
            // the scanners or from WriteMessage.
            var data = new byte[message.Size];
            _stream.Position = message.Position;
            _stream.Read(data, 0, message.Size);
            return data;
        }

        /// <summary>
        /// Reads the message text without locking the stream.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>Message data.</returns>
        private string GetMessageDataUnsafe(IMessage message)
        {
            if (_disposed)
                return String.Empty;

            // Only StreamedMessage carries the ContentState used below. Any other IMessage
            // implementation fails this cast with InvalidCastException.
            var streamedMessage = (StreamedMessage)message;
            var data = new byte[message.Size];
            _stream.Position = message.Position;
            _stream.Read(data, 0, message.Size);
            // Decodes with the current framing's encoding, which DetectCodePage may have replaced
            // during the probe.
            string text = Framing.Encoding.GetString(data);

            // Replacements run in list order on the decoded text, each working on the previous
            // result. They run before line ends are examined.
            if (Framing.StringReplacement != null && Framing.StringReplacement.Count > 0)
            {
                ExtensionMethods.ForEach<StringReplacement>(Framing.StringReplacement, r => text = r.Replace(text));
            }

            // The line-end scan runs once per message. AddMessage marks messages as Set while no
            // line feed has been seen, so those messages skip this scan and their line ends are
            // left as decoded.
            if ((streamedMessage.ContentState & DataContentState.Set) == 0)
            {
                streamedMessage.ContentState = DataContentState.Set;
                bool hasLineFeed = false;
                bool hasCarriageReturn = false;

                // Only the line ending of the first line is examined. The loop stops at the first
                // letter or digit after a line-break character. Example: "MSH|a\r\nPID" sets both
                // flags and stops at 'P'.
                foreach (char ch in text)
                {
                    if ((hasLineFeed || hasCarriageReturn) && Char.IsLetterOrDigit(ch))
                        break;

                    if (ch == '\n')
                        hasLineFeed = true;
                    else if (ch == '\r')
                        hasCarriageReturn = true;
                }

                if (hasLineFeed)
                    streamedMessage.ContentState |= DataContentState.Has0x0A;

                if (hasCarriageReturn)
                    streamedMessage.ContentState |= DataContentState.Has0x0D;
            }

            // Normalises segment ends to carriage returns. Line-feed-only text gets each \n
            // replaced by \r, and text with both gets each \r\n pair replaced by one \r. Text with
            // only \r, or with no break in its first line, is returned as decoded. Example: "A\nB"
            // becomes "A\rB".
            if ((streamedMessage.ContentState & DataContentState.Has0x0A) != 0)
            {
                if ((streamedMessage.ContentState & DataContentState.Has0x0D) == 0)
                    text = text.Replace('\n', '\r');
                else
                    text = text.Replace("\r\n", "\r");
            }

            return text;
        }

        /// <summary>
        /// Appends the message text, stripped of surrounding control characters, to the stream using the given framing.
        /// </summary>
        /// <param name="buffer">Byte buffer, enlarged when too small.</param>
        /// <param name="message">The message text.</param>
        /// <param name="framing">Message framing.</param>
        /// <param name="source">The owning source.</param>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="messages">The list receiving the created message.</param>
        /// <returns>The created message.</returns>
        private static IMessage WriteMessage(ref byte[] buffer, string message, MessageFraming framing, StreamSource source, Stream stream, List<IMessage> messages)
        {
            // Skips leading control characters. An empty or all-control message leaves charCount
            // at zero, so only the frame bytes are written.
            int start = 0;
            while (start < message.Length && Char.IsControl(message, start))
                start++;

            // Walks back over trailing control characters but never goes below start.
            int end = message.Length - 1;
            for (; end > start; end--)
            {
                if (!Char.IsControl(message, end))
                    break;
            }

            // Keeps one carriage return directly after the last visible character, so the final
            // segment stays terminated. Example: "\n\nMSH|a\r\n" gives start 2, then end 6, then
            // 7, and writes the six characters "MSH|a\r".
            if (end + 1 < message.Length && message[end + 1] == '\r')
                end++;

            int charCount = end - start + 1;
            // Sizes the buffer for the encoding's worst case rather than the exact count, so
            // GetBytes cannot overrun it. The ref parameter hands the larger array back to the
            // caller for reuse.
            int maxByteCount = framing.Encoding.GetMaxByteCount(charCount);
            if (buffer == null || buffer.Length < maxByteCount)
                buffer = new byte[maxByteCount];

            int byteCount = framing.Encoding.GetBytes(message, start, charCount, buffer, 0);

            // The append and the list update happen under the stream's lock, so the recorded
            // position matches where the payload lands.
            lock (stream)
            {
                // Always writes at the end, whatever Position the last read left behind.
                stream.Seek(0L, SeekOrigin.End);
                stream.Write(framing.StartFrameBytes, 0, framing.StartFrameBytes.Length);
                // Position is taken after the start frame, so the message's Size covers only the
                // payload and leaves out both frames.
                var created = new StreamedMessage(source, stream.Position, byteCount);
                stream.Write(buffer, 0, byteCount);
                stream.Write(framing.EndFrameBytes, 0, framing.EndFrameBytes.Length);
                messages.Add(created);
                // Recording the new length stops LoadNewMessages from treating this append as new
                // data to scan.
                source._lastLen = stream.Length;
                return created;
            }
        }

        /// <summary>
        /// Writes the specified message text to the source.
        /// </summary>
        /// <param name="buffer">Byte buffer.</param>
        /// <param name="message">The message text.</param>
        /// <returns>The created message.</returns>
        public IMessage WriteMessage(ref byte[] buffer, string message)
        {
            // Uses this source's framing, stream and list. Framing must be non-null, for example
            // already chosen by a Load.
            return WriteMessage(ref buffer, message, Framing, this, _stream, _messages);
        }

        /// <summary>
        /// Appends the specified segment text to the end of the source.
        /// </summary>
        /// <param name="buffer">Byte buffer.</param>
        /// <param name="segment">The segment text.</param>
        public void WriteSegment(ref byte[] buffer, string segment)
        {
            // Unlike WriteMessage, this writes the text as given, with no trimming and no frames,
            // and creates no message.
            int maxByteCount = Framing.Encoding.GetMaxByteCount(segment.Length);
            if (buffer == null || buffer.Length < maxByteCount)
                buffer = new byte[maxByteCount];

            int byteCount = Framing.Encoding.GetBytes(segment, 0, segment.Length, buffer, 0);

            lock (_stream)
            {
                _stream.Seek(0L, SeekOrigin.End);
                _stream.Write(buffer, 0, byteCount);
                // Messages is not updated. Because _lastLen now matches the length,
                // LoadNewMessages reports no change for these bytes.
                _lastLen = _stream.Length;
            }
        }

        /// <summary>
        /// Loads messages from the source.
        /// </summary>
        /// <param name="progressDelegate">The progress delegate called after each In Megabyte loaded.</param>
        public void Load(ProgressDelegate progressDelegate)
        {
            // Keeps the messages already loaded and loads up to MaximumMessagesToLoad more,
            // starting at StartOffset.
            Load(progressDelegate, false, MaximumMessagesToLoad);
        }

        /// <summary>
        /// Loads messages from the source.
        /// </summary>
        /// <param name="progressDelegate">The progress delegate called after each In Megabyte loaded.</param>
        /// <param name="reset">If true, already loaded messages are discarded.</param>
        /// <param name="maxToLoad">Maximum messages to load.</param>
        public void Load(ProgressDelegate progressDelegate, bool reset, int maxToLoad)
        {
            Load(progressDelegate, reset, StartOffset, maxToLoad);
        }

        /// <summary>
        /// Loads messages from the source.
        /// </summary>
        /// <param name="progressDelegate">The progress delegate called after each In Megabyte loaded.</param>
        /// <param name="reset">If true, already loaded messages are discarded.</param>
        /// <param name="startOffset">The start offset.</param>
        /// <param name="maxToLoad">Maximum number of messages to load.</param>
        public void Load(ProgressDelegate progressDelegate, bool reset, long startOffset, int maxToLoad)
        {
            // The whole load, including framing detection, runs under the same stream lock that
            // reads and appends take.
            lock (_stream)
            {
                // Without reset, newly found messages are added after the ones already in the
                // list.
                if (reset)
                {
                    _messages.Clear();
                }

                // A null framing starts detection. Each auto-open common framing is tested by
                // loading at most one message with it.
                if (Framing == null)
                {
                    var parser = new HL7Parser();

                    foreach (MessageFraming framing in MessageFraming.CommonFramings.Where(DetermineIfIsAutoOpeningFraming))
                    {
                        LoadMessages(framing, progressDelegate, startOffset, 1);

                        // Candidates that find no message are skipped. The probed message is
                        // always cleared before the full load below.
                        if (_messages.Count > 0)
                        {
                            try
                            {
                                // Assigned before the text is read, because GetMessageData decodes
                                // through Framing and needs it non-null.
                                Framing = framing;
                                string msg = _messages[0].Data;

                                // A second standard MSH header after the first nine characters
                                // means the candidate merged messages, so it is dropped and the
                                // next framing is tried. Example: "MSH|^~\&|A\rMSH|^~\&|B" matches
                                // at index 11, which is above zero.
                                if (msg.IndexOf(HL7_MSH_START, HL7_MSH_START.Length, StringComparison.Ordinal) > 0)
                                {
                                    Framing = null;
                                    _messages.Clear();
                                    continue;
                                }

                                // May replace the framing's encoding, based on the probed
                                // message's header.
                                DetectCodePage();

                                // An exception raised while reading the text, detecting the code
                                // page or handing the text to the parser reaches the catch. The
                                // catch drops this candidate and the loop moves on to the next
                                // one.
                                parser.Message = msg;
                                _messages.Clear();

                                break;
                            }
                            catch
                            {
                                _messages.Clear();
                                Framing = null;
                            }
                        }
                    }
                }

                // If no candidate was accepted, or none is auto-open, the default framing is used.
                if (Framing == null)
                {
                    Framing = MessageFraming.Default;
                }

                // The full load restarts at startOffset with the chosen framing and the caller's
                // limit.
                LoadMessages(Framing, progressDelegate, startOffset, maxToLoad);
            }
        }

        /// <summary>
        /// Gets a binary large object (BLOB) message data.
        /// </summary>
        /// <param name="preCount">Pre count.</param>
        /// <param name="hl7Message">Data.</param>
        /// <returns>Converted data.</returns>
        private static string ConvertBlob(int preCount, string hl7Message)
        {
            string pTaskInstanceId = null;
            string pProtocolNumber = null;
            string pDateTimeOfArrival = null;
            string pOrderPlacerNumber = null;
            string pOrderFillerNumber = null;
            string pPatientName = null;
            string pPatientID = null;
            string pPatientSex = null;
            string pAccessionNumber = null;
            string pUniversalServiceID = null;
            string pUniversalServiceText = null;
            var comments = new StringBuilder();
            var zzSegment = new StringBuilder("ZZ1|");
            EncodingCharacters encoding = EncodingCharacters.Default;

            // Tabs become three spaces before the split on '|'. Fields are mapped by their index,
            // so an input with fewer fields leaves the later values null, and String.Format prints
            // those as empty text.
            hl7Message = hl7Message.Replace("\t", "   ");
            string[] fields = hl7Message.Split('|');
            for (int i = 0; i < fields.Length; i++)
            {
                string field = fields[i];

                switch (i)
                {
                    case 0:
                        pOrderFillerNumber = field;
                        break;
                    case 1:
                        pOrderPlacerNumber = field;
                        break;
                    case 2:
                        pProtocolNumber = field;
                        break;
                    case 3:
                        pPatientID = field;
                        break;
                    case 4:
                        pPatientName = field;
                        break;
                    case 5:
                        pDateTimeOfArrival = ConvertDateTimeFormat(field);
                        break;
                    case 6:
                        pPatientSex = field;
                        break;
                    case 7:
                        pTaskInstanceId = field;
                        break;
                    case 8:
                        pAccessionNumber = field;
                        break;
                    case 9:
                        pUniversalServiceID = field;
                        break;
                    case 10:
                        pUniversalServiceText = ConvertDateTimeFormat(field);
                        break;
                    case 11:
                        // Field 11 is split into lines. Each line becomes one TXT observation
                        // segment, numbered from 1, with its text escaped using the default
                        // encoding characters.
                        var texts = field.Split(Separators, StringSplitOptions.None);
                        var lineNo = 0;
                        foreach (var text in texts)
                            comments.AppendFormat("OBX|{0}|TXT|||{1}|\r", ++lineNo, encoding.EscapeValue(text));
                        break;
                    default:
                        // Fields from index 12 onward are joined into the ZZ1 segment with no
                        // separator between them.
                        zzSegment.Append(field);
                        break;
                }
            }
            var sb = new StringBuilder();
            // The control id is preCount padded to at least ten digits, so 42 becomes
            // "0000000042".
            sb.AppendFormat("MSH|^~\\&|ISITE|PHILIPS|||{0}||ORU^R01|{1:D10}|P|2.3|\r", HL7DateTime.Now.ToDTM(HL7DateTimeFormat.yyyyMMddHHmmss_ffff, false), preCount);
            sb.AppendFormat("PID|1||{0}||{1}||{2}|{3}|||||||\r", pPatientID, pPatientName, pDateTimeOfArrival, pPatientSex);
            sb.AppendFormat("ORC|1||{0}||CM||\r", pOrderFillerNumber);
            sb.AppendFormat("OBR|1||{0}|{1}||{2}|{2}|||||||||{3}||||||{2}|||{4}|||||||{5}|{6}||||||||\r", pOrderFillerNumber, pOrderPlacerNumber, pUniversalServiceText, pTaskInstanceId, pProtocolNumber, pAccessionNumber, pUniversalServiceID);

            sb.Append(comments);
            sb.Append(zzSegment);

            return sb.ToString();
        }

        /// <summary>
        /// Convert datetime format.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns>Converted datetime format.</returns>
        private static string ConvertDateTimeFormat(string field)
        {
            HL7DateTime obj;
            // Tries the HL7 date-time parser first, then DateTimeOffset.TryParse. Either result is
            // written as yyyyMMddHHmmss, and text that neither accepts is returned unchanged.
            if (HL7DateTime.TryParse(field, out obj))
            {
                return obj.ToDTM(HL7DateTimeFormat.yyyyMMddHHmmss, false);
            }
            else
            {
                DateTimeOffset arriDT;
                if (DateTimeOffset.TryParse(field, out arriDT))
                {
                    return new HL7DateTime(arriDT).ToDTM(HL7DateTimeFormat.yyyyMMddHHmmss, false);
                }
            }

            return field;
        }

        /// <summary>
        /// Loads the HL7 messages from the file.
        /// </summary>
        /// <param name="framing">Message framing.</param>
        /// <param name="progressDelegate">The progress delegate.</param>
        /// <param name="startOffset">Start offset.</param>
        /// <param name="maxMessagesToLoad">MAximum number of messages to load.</param>
        private void LoadMessages(MessageFraming framing, ProgressDelegate progressDelegate, long startOffset, int maxMessagesToLoad)
        {
            // Every scanner reads from the current Position, so it is set here. The pre-sizing
            // below uses it as well.
            _stream.Position = startOffset;
            // Pre-sizes a fresh list at one slot per 5 KiB of remaining range; 1 MiB gives
            // 1,048,576 / 5,120 = 204. A start past EndOffset gives a negative quotient, which the
            // comparison skips. Lists that already grew keep their capacity, because Clear does
            // not shrink it.
            if (_messages.Capacity == 0)
            {
                int capacity = (int)(EndOffset - _stream.Position) / (5 * 1024);
                if (capacity > _messages.Capacity)
                    _messages.Capacity = capacity;
            }

            // Default framing has no frame bytes to look for, so messages are found by scanning
            // for MSH headers.
            if (framing.IsDefaultFraming)
            {
                // A one-message load is the probe from Load. It chooses and records the scan mode
                // that later loads reuse.
                if (maxMessagesToLoad == 1)
                {
                    if (UseStrictDetectionMode)
                    {
                        _messageDetectionMode = MessageDetectionMode.BinaryScanStrict;
                        LoadBinaryScanStrict(progressDelegate, maxMessagesToLoad);
                    }
                    else
                    {
                        _messageDetectionMode = MessageDetectionMode.BinaryScanDefault;
                        LoadBinaryScanDefault(progressDelegate, maxMessagesToLoad);
                    }

                    if (_messages.Count == 0 && _messageDetectionMode != MessageDetectionMode.BinaryScanDefault)
                    {
                        // The earlier scan moved Position forward, so it is rewound to startOffset
                        // before the second attempt.
                        _stream.Position = startOffset;
                        _messageDetectionMode = MessageDetectionMode.BinaryScanStrict;
                        LoadBinaryScanStrict(progressDelegate, maxMessagesToLoad);
                    }
                }
                else
                {
                    // Multi-message loads follow the mode the last probe recorded. A source that
                    // was never probed holds BinaryScanDefault, the enum's zero value.
                    switch (_messageDetectionMode)
                    {
                        case MessageDetectionMode.BinaryScanStrict:
                            LoadBinaryScanStrict(progressDelegate, maxMessagesToLoad);
                            break;
                        default:
                            LoadBinaryScanDefault(progressDelegate, maxMessagesToLoad);
                            break;
                    }
                }
            }
            else if (framing.EndFrameBytes.Length > 0)
            {
                // Framings with end bytes are split using the preamble and the end frame.
                // LoadFraming handles an empty preamble by starting each message right after the
                // previous end frame.
                _messageDetectionMode = MessageDetectionMode.FramingOnlyNoPreamble;
                LoadFraming(framing, progressDelegate, maxMessagesToLoad);
            }
            else if (framing.Preamble.Length > 0)
            {
                // With no end bytes but a preamble, each preamble occurrence marks the boundary
                // between two messages.
                _messageDetectionMode = MessageDetectionMode.FramingOnly;
                LoadFramingWithoutPreamble(framing, progressDelegate, maxMessagesToLoad);
            }
            else
            {
                // A framing with neither end bytes nor a preamble falls back to the default header
                // scan.
                _messageDetectionMode = MessageDetectionMode.BinaryScanDefault;
                LoadBinaryScanDefault(progressDelegate, maxMessagesToLoad);
            }

            if (progressDelegate != null)
            {
                // Reported after the scanner returns, including early returns. Some scanners have
                // already reported End themselves by then.
                progressDelegate(this, StatusEventArgs.End);
            }

            // Everything up to the current length now counts as seen. LoadNewMessages compares
            // against this baseline.
            _lastLen = _stream.Length;
        }

        /// <summary>
        /// Detects the code page of the source data.
        /// </summary>
        private void DetectCodePage()
        {
            // Any failure is swallowed and leaves Framing.Encoding as it was. This includes a
            // missing field and an encoding name the runtime does not know.
            try
            {
                int count = _messages.Count;

                for (var i = 0; i < count; i++)
                {
                    // Takes the first message's Data and parses only its first line, up to the
                    // first carriage return.
                    string data = _messages[0].Data;
                    int len = data.IndexOf('\r');

                    if (len > 0)
                    {
                        var msg = new HL7Message(data.Substring(0, len));
                        MSH msh = msg.Segments.FirstOrDefault<MSH>();

                        // Text that yields no MSH segment ends detection without changing the
                        // encoding.
                        if (msh == null)
                            break;

                        string codePage = null;
                        // Takes the first value of MSH-18 as the character set name. MSH-20 is
                        // checked before it: any value containing "2022" selects iso-2022-jp
                        // whatever MSH-18 says.
                        string cs = msh.CharacterSet_18.First.Value;

                        if (msh.AlternateCharacterSetHandlingScheme_20.Value.Contains("2022"))
                        {
                            codePage = "iso-2022-jp";
                        }
                        else if (cs.StartsWith("8859/"))
                        {
                            // ISO 8859 parts are mapped by replacing the slash, so "8859/1"
                            // becomes "iso-8859-1".
                            codePage = "iso-" + cs.Replace('/', '-');
                        }
                        else
                        {
                            // Other names go through this table. Unlisted values leave codePage
                            // null, so the encoding stays as it was.
                            switch (cs)
                            {
                                case "UNICODE UTF-8":
                                    codePage = "utf-8";
                                    break;
                                case "UNICODE UTF-16":
                                    codePage = "utf-16";
                                    break;
                                case "BIG-5":
                                    codePage = "big5";
                                    break;
                                case "CNS 11643-1992":
                                    codePage = "x-Chinese-CNS";
                                    break;
                                case "GB 18030-2000":
                                    codePage = "GB18030";
                                    break;
                                case "KS X 1001":
                                    codePage = "iso-2022-kr";
                                    break;
                            }
                        }

                        if (!String.IsNullOrEmpty(codePage))
                            Framing.Encoding = Encoding.GetEncoding(codePage);

                        // Only the first message with a parsable first line is used.
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds a message to the list.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="eofAtEnd">The EOF at end.</param>
        private void AddMessage(StreamedMessage message, bool eofAtEnd)
        {
            // Once any line feed is seen, eofAtEnd stays true for the rest of the scan. Until
            // then, messages are marked Set, so GetMessageDataUnsafe skips its line-end scan and
            // leaves their line ends as decoded.
            if (!eofAtEnd)
                message.ContentState = DataContentState.Set;

            _messages.Add(message);
        }

        /// <summary>
        /// Loads the binary large object (BLOB) scan.
        /// </summary>
        /// <param name="progressDelegate">The progress delegate.</param>
        /// <param name="maxMessages">Maximum messages to load.</param>
        internal void LoadBinaryScanDefault(ProgressDelegate progressDelegate, int maxMessages)
        {
            // One MaxBufferSize buffer is reused for the whole scan. pos holds the absolute stream
            // offset of buffer[bufpos], and the two advance together.
            var buffer = new byte[MaxBufferSize];

            var perCheck = 0L;
            var pos = _stream.Position;
            // Header match state: 1 means the previous byte lets a header begin, and 2 to 4 mean
            // 'M', "MS" and "MSH" have just matched. 0 means no match is in progress.
            var headerMatchPos = 1;
            var startPos = 0L;
            // Field separator of the detected MSH header. The terminator lookahead uses it to
            // recognise segment headers.
            byte skip = 0;
            var eofPos = EndOffset;
            StreamedMessage message = null;
            var eofAtEnd = false;
            var len = _stream.Read(buffer, 0, MaxBufferSize);
            // True when the read filled the buffer. More data may then follow, and the buffer is
            // refilled before the lookahead runs out.
            var eof = MaxBufferSize == len;

            var progArgs = new StatusEventArgs();
            for (var bufpos = 0; bufpos < len; bufpos++, pos++)
            {
                // Past EndOffset the scan stops only between messages. An open message is followed
                // to its terminator even beyond the end offset.
                if (pos >= eofPos && message == null)
                    return;

                var remaining = len - bufpos;

                // Ten bytes before the end of a full buffer, the scan reports progress and
                // refills. The lookahead below reaches at most six bytes ahead, so it stays inside
                // the data.
                if (remaining == 10 && eof)
                {
                    // The percentage is measured against EndOffset. With pos 1,000,000 and
                    // EndOffset 4,000,000 it reports 25, and only if that is above the last value
                    // reported.
                    long perComplete = ((pos * 100) / eofPos);

                    if (progressDelegate != null && perComplete > perCheck)
                    {
                        perCheck = perComplete;
                        progArgs.PercentComplete = (int)perComplete;
                        progressDelegate(this, progArgs);

                        if (progArgs.StopRequested)
                        {
                            // Breaking, rather than returning, still lets the code after the loop
                            // record the open message and report End.
                            break;
                        }
                    }
                    // Copy leftover 100 bytes and fill the rest of the buffer, 100 bytes are always leftover.

                    Buffer.BlockCopy(buffer, buffer.Length - 100, buffer, 0, 100);
                    // With a full 204,800-byte buffer, bytes 204,700 to 204,799 move to 0 to 99.
                    // The current byte, formerly at 204,790, is now at index 90, and bufpos is set
                    // to match, so no byte is skipped or scanned twice.
                    var c = _stream.Read(buffer, 100, buffer.Length - 100);
                    bufpos = 100 - 10;
                    len = c + 100;
                    eof = (c == (buffer.Length - 100));
                    // After a short read, a 0x1c byte is placed just past the data so lookahead at
                    // the end meets a terminator. len is below the buffer length here, so the
                    // index is valid.
                    if (!eof)
                        buffer[len] = (byte)0x1c;
                }

                var value = buffer[bufpos];

                switch (value)
                {
                    // These bytes make a following 'M' eligible to start a header.
                    case 0x0b:
                    case 0x3c:
                    case 0x3e:
                        headerMatchPos = 1;
                        continue;

                    // 'M' counts only right after an eligible byte (state 1). Its offset is kept
                    // as the candidate message start.
                    case (byte)'M':
                        if (++headerMatchPos != 2)
                            headerMatchPos = 0;
                        startPos = pos;
                        continue;

                    case (byte)'S':
                        if (++headerMatchPos != 3)
                            headerMatchPos = 0;
                        continue;

                    case (byte)'H':
                        if (++headerMatchPos != 4)
                            headerMatchPos = 0;
                        continue;

                    // A line feed sets eofAtEnd for this message and every later one, then is
                    // handled like a carriage return.
                    case 0x0a:
                        eofAtEnd = true;
                        goto case 0x0d;
                    case 0x0d:
                    case 0x1c:
                        headerMatchPos = 1;
                        // Outside a message, a line break only makes the next byte eligible to
                        // start a header.
                        if (message == null)
                            continue;

                        // Looks at the first characters of the next line to decide whether the
                        // message continues. After \r\n, the line feed is skipped so the look
                        // starts on the next line.
                        var lrg3 = remaining > 3;
                        int i = bufpos;
                        var headerChar1 = (char)buffer[++i];
                        if (value == 0x0d && headerChar1 == '\n')
                        {
                            lrg3 = remaining > 4;
                            eofAtEnd = true;
                            headerChar1 = (char)buffer[++i];
                        }
                        var headerChar2 = (char)buffer[++i];
                        var headerChar3 = (char)buffer[++i];

                        var headerChar4 = (char)buffer[++i];
                        // Z segments may have a fourth identifier character. In that case the byte
                        // after it is the one tested as the terminator.
                        if (Char.IsLetterOrDigit(headerChar4) && headerChar1 == 'Z')
                            headerChar4 = (char)buffer[++i];

                        // A segment header is a letter, then two letters or digits, then the field
                        // separator, a carriage return or 0x1c. With '|' as separator: "\rPID|" is
                        // a header, "\rMSH|" is a header that starts a new message, and "\r\r" or
                        // "\r12|" is neither.
                        var isHeader = lrg3 && Char.IsLetter(headerChar1)
                                       && Char.IsLetterOrDigit(headerChar2)
                                       && Char.IsLetterOrDigit(headerChar3)
                                       && (headerChar4 == skip || headerChar4 == 0x0d || headerChar4 == 0x1c);

                        var isStart = isHeader
                                       && headerChar1 == 'M'
                                       && headerChar2 == 'S'
                                       && headerChar3 == 'H';

                        // A non-MSH segment continues the current message. Anything else,
                        // including a new MSH header, ends the message at this byte.
                        if (isHeader && !isStart)
                            continue;

                        // The size includes the terminator byte. Example: a message at 100 whose
                        // line break at 150 is followed by "MSH|" gets 150 - 100 + 1 = 51 bytes.
                        message.Size = (int)(pos - message.Position + 1);
                        AddMessage(message, eofAtEnd);

                        message = null;

                        // Scanning goes on while the count is under the limit and pos is before
                        // EndOffset. Otherwise the method returns without reporting End.
                        if (_messages.Count < maxMessages && pos < eofPos)
                            continue;

                        return;
                }

                // The byte after "MSH" becomes the field separator if it is not a letter or digit
                // and reappears within the next six bytes before any letter or digit. Example: in
                // "MSH|^~\&|" the fifth following byte is '|', so a message opens at the 'M'.
                if (headerMatchPos == 4 && remaining >= 6 && !Char.IsLetterOrDigit((char)value))
                {
                    for (var i = 1; i <= 6; i++)
                    {
                        var nextChr = buffer[bufpos + i];
                        if (Char.IsLetterOrDigit((char)nextChr))
                            break;
                        if (nextChr == value)
                        {
                            skip = value;
                            message = new StreamedMessage(this, startPos, 0);
                        }
                    }
                }

                // Between messages, every ordinary byte makes the next 'M' eligible, so a header
                // can start anywhere. Inside a message the state is cleared, so only the
                // terminator lookahead can end the message.
                headerMatchPos = message != null ? 0 : 1;
            }

            // Add the last message.
            if (message != null)
            {
                // pos is one past the last byte scanned, so no +1 is needed. The stream length
                // caps the size if the loop ran past the data.
                message.Size = (int)(Math.Min(pos, _stream.Length) - message.Position);
                AddMessage(message, eofAtEnd);
            }

            if (progressDelegate != null)
            {
                progressDelegate(this, StatusEventArgs.End);
            }
        }

        /// <summary>
        /// Loads the binary scan strict.
        /// </summary>
        /// <param name="progressDelegate">The progress delegate.</param>
        /// <param name="maxMessages">Maximum messages to load.</param>
        internal void LoadBinaryScanStrict(ProgressDelegate progressDelegate, int maxMessages)
        {
            // The byte run that followed the first MSH header, from its field separator through
            // the repeated separator. Every later message must start with the same run.
            byte[] headerDelimiter = null;
            var buffer = new byte[MaxBufferSize];
            var possibleHeader = new List<byte>(10);

            // Here 1 to 3 mean 'M', "MS" and "MSH" have just matched. During delimiter
            // registration the count keeps rising to 8.
            var headerMatchPos = 0;
            var perCheck = 0L;
            var pos = _stream.Position;
            var startPos = 0L;
            byte skip = 0;
            var eofPos = EndOffset;
            StreamedMessage message = null;
            var eofAtEnd = false;
            var len = _stream.Read(buffer, 0, MaxBufferSize);
            var eof = MaxBufferSize == len;

            var progArgs = new StatusEventArgs();
            // Any exception ends the scan. The message still open is recorded after the catch.
            try
            {
                for (var bufpos = 0; bufpos < len; bufpos++, pos++)
                {
                    // Unlike the default scan, this one stops at EndOffset even inside a message,
                    // which is then recorded up to that point.
                    if (pos >= eofPos)
                        break;

                    int remaining = len - bufpos;

                    // Same pause, progress report and refill as the default scan, leaving the
                    // current byte at index 90.
                    if (remaining == 10 && eof)
                    {
                        long perComplete = ((pos * 100) / eofPos);

                        if (progressDelegate != null && perComplete > perCheck)
                        {
                            perCheck = perComplete;
                            progArgs.PercentComplete = (int)perComplete;
                            progressDelegate(this, progArgs);

                            if (progArgs.StopRequested)
                            {
                                break;
                            }
                        }

                        // Copy leftover 100 bytes and fill the rest of the buffer, 100 bytes are always leftover.
                        Buffer.BlockCopy(buffer, buffer.Length - 100, buffer, 0, 100);
                        var readLen = _stream.Read(buffer, 100, buffer.Length - 100);
                        bufpos = 100 - 10;
                        len = readLen + 100;
                        eof = (readLen == (buffer.Length - 100));
                        if (!eof)
                            buffer[len] = (byte)0x1c;
                    }

                    var value = buffer[bufpos];

                    // Inside a message, bytes are checked for terminators and for "MSH" followed
                    // by the known delimiter. Outside one, they are checked only for the start of
                    // a new header.
                    if (message != null)
                    {
                        switch (value)
                        {
                            // 'M' always restarts the match, and 'S' and 'H' must follow it
                            // directly.
                            case (byte)'M':
                                headerMatchPos = 1;
                                continue;

                            case (byte)'S':
                                if (++headerMatchPos == 2)
                                    continue;
                                headerMatchPos = 0;
                                continue;

                            case (byte)'H':
                                if (++headerMatchPos == 3)
                                    continue;
                                headerMatchPos = 0;
                                continue;

                            case 0x0a:
                                eofAtEnd = true;
                                goto case 0x0d;
                            // A 0x1c byte closes the open message with no lookahead. The size
                            // stops before that byte, unlike the carriage-return case, which
                            // includes its terminator.
                            case 0x1c:
                                // We are here if we are loading binary large object (BLOB).

                                message.Size = (int)(pos - message.Position);
                                AddMessage(message, eofAtEnd);

                                message = null;
                                // Scanning continues until the count reaches the limit.
                                if (_messages.Count < maxMessages)
                                    continue;
                                return;

                            case 0x0d:

                                // Same lookahead as the default scan. The only difference is that
                                // a line feed right after the terminator is skipped whether the
                                // terminator is a carriage return or a line feed.
                                var lrg3 = remaining > 3;
                                int i = bufpos;
                                var headerChar1 = (char)buffer[++i];
                                if (headerChar1 == '\n')
                                {
                                    lrg3 = remaining > 4;
                                    eofAtEnd = true;
                                    headerChar1 = (char)buffer[++i];
                                }
                                var headerChar2 = (char)buffer[++i];
                                var headerChar3 = (char)buffer[++i];

                                var headerChar4 = (char)buffer[++i];
                                if (Char.IsLetterOrDigit(headerChar4) && headerChar1 == 'Z')
                                    headerChar4 = (char)buffer[++i];

                                var isHeader = lrg3 && Char.IsLetter(headerChar1)
                                               && Char.IsLetterOrDigit(headerChar2)
                                               && Char.IsLetterOrDigit(headerChar3)
                                               && (headerChar4 == skip || headerChar4 == 0x0d || headerChar4 == 0x1c);

                                var isStart = isHeader
                                               && headerChar1 == 'M'
                                               && headerChar2 == 'S'
                                               && headerChar3 == 'H';

                                // Non-MSH segment headers leave the message open. break only
                                // leaves the switch.
                                if (isHeader && !isStart)
                                    break;

                                // The size includes the terminator byte, as in the default scan.
                                message.Size = (int)(pos - message.Position + 1);
                                AddMessage(message, eofAtEnd);

                                // Returning here exits before the code after the catch, so this
                                // message is not added a second time.
                                if (_messages.Count >= maxMessages)
                                    return;

                                message = null;
                                headerMatchPos = 0;
                                break;

                            default:
                                // Check if there is a match of subsequent messages. We can find this only after the first two messages.
                                // Incomplete message will be dropped. Header byte must be followed by a <cr> character.

                                if (headerMatchPos == 3 && value == skip && remaining >= headerDelimiter.Length && buffer.StartsWith(bufpos, headerDelimiter))
                                {
                                    // "MSH" plus the full delimiter inside a message starts the
                                    // next message even with no line break before it. startPos
                                    // equals this message's Position and pos sits on the
                                    // separator, so the size ends just before the 'M'. Example:
                                    // Position 1000, "MSH" at 1500 to 1502 and separator at 1503
                                    // give 1503 - 1000 - 3 = 500 bytes, covering 1000 to 1499.
                                    message.Size = (int)(pos - startPos - 3);
                                    AddMessage(message, eofAtEnd);

                                    if (_messages.Count >= maxMessages)
                                        return;

                                    message = null;
                                    // Stepping back four and letting the loop advance one puts the
                                    // scan on the 'M' again. It is now outside a message, so the
                                    // header is matched and opens the next message.
                                    bufpos -= 4; // Backup over the header.
                                    pos -= 4;
                                    headerMatchPos = 0;
                                }
                                break;
                        }
                    }
                    else
                    {
                        switch (value)
                        {
                            // Outside a message, these bytes and 'M' itself set the match state to
                            // 1.
                            case 0x0b:
                            case 0x3c:
                            case 0x3e:
                                headerMatchPos = 1;
                                break;

                            case (byte)'M':
                                headerMatchPos = 1;
                                break;

                            case (byte)'S':
                                if (++headerMatchPos == 2)
                                    continue;
                                headerMatchPos = 0;
                                break;

                            case (byte)'H':
                                if (++headerMatchPos != 3)
                                    headerMatchPos = 0;
                                // startPos is the 'M' two bytes back. The state must now be 3 for
                                // the next byte to be considered.
                                startPos = pos - 2;
                                break;

                            default:
                                // Fewer than six bytes left leaves no room for the delimiter
                                // lookahead, so the scan ends. With a full buffer, the refill at
                                // ten remaining bytes comes first, so this happens only near the
                                // real end of the data.
                                if (remaining < 6)
                                    return;

                                if (headerMatchPos == 3 && !Char.IsLetterOrDigit((char)value))
                                {
                                    if (headerDelimiter != null)
                                    {
                                        // Delimiter is already known, only a match of it starts a message.
                                        if (buffer.StartsWith(bufpos, headerDelimiter))
                                        {
                                            message = new StreamedMessage(this, startPos, 0);
                                        }
                                    }
                                    else
                                    {

                                        // Registers the start delimiter, this read path requires reading in another 6 bytes from
                                        // the potential delimiter.
                                        possibleHeader.Clear();
                                        // Registration example: for "MSH|^~\&|", the bytes '^',
                                        // '~', '\' and '&' raise the count to 7. The fifth byte,
                                        // '|', arrives at count 8 and equals the first, so
                                        // "|^~\&|" becomes the delimiter and a message opens at
                                        // the 'M'. With only three encoding characters, '|' comes
                                        // back at count 7 and the loop breaks without a message.
                                        possibleHeader.Add(value);
                                        for (int i = 1; i < 6; i++)
                                        {
                                            ++headerMatchPos;
                                            var next = buffer[bufpos + i];
                                            //According to spec delimiters must be non-alhanumeric but sometimes we get large garbage blob
                                            //Playing conservative and assuming max size of delimiter to be 7 
                                            if (Char.IsLetterOrDigit((char)next) || (headerMatchPos <= 7 && value == next))
                                                break;

                                            possibleHeader.Add(next);

                                            // Only the fifth following byte can reach this test.
                                            // The delimiter is therefore always six bytes: the
                                            // separator, four non-alphanumeric bytes that differ
                                            // from it, and the separator again.
                                            if (headerMatchPos > 7)
                                            {
                                                if (next == value) //Next must be the same as start
                                                {
                                                    skip = value; //Start register (matching) header
                                                    headerDelimiter = possibleHeader.ToArray();
                                                    message = new StreamedMessage(this, startPos, 0);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Any byte that is not part of "MSH" clears the match, whether or
                                // not a message opened.
                                headerMatchPos = 0;
                                break;
                        }
                    }
                }
            }
            catch
            {
                /* Ignore errors, this can happen for fragmented incomplete blobs*/
            }

            // Add the last message.
            if (message != null)
            {
                // pos is one past the last byte scanned, and the stream length caps it.
                message.Size = (int)(Math.Min(pos, _stream.Length) - message.Position);
                AddMessage(message, eofAtEnd);
            }

            if (progressDelegate != null)
            {
                progressDelegate(this, StatusEventArgs.End);
            }
        }

        /// <summary>
        /// Loads HL7 messages using framings around frames.
        /// </summary>
        /// <param name="framing">Message framing.</param>
        /// <param name="progressDelegate">The progress delegate.</param>
        /// <param name="maxMessagesToLoad">The maximum messages to load.</param>
        internal void LoadFraming(MessageFraming framing, ProgressDelegate progressDelegate, int maxMessagesToLoad)
        {
            // Messages are found with two sliding windows, one the size of the preamble and one
            // the size of the end frame. Each byte goes into the preamble window while waiting for
            // a message, and into the end window while inside one.
            var buffer = new byte[MaxBufferSize];
            // Without a preamble, the scan is inside a message from the first byte, and each later
            // message begins right after the previous end frame.
            bool messageStarted = framing.Preamble.Length == 0;
            var preambleEnd = new CircularArray<byte>(framing.Preamble.Length);
            var messageEnd = new CircularArray<byte>(framing.EndFrameBytes.Length);
            var progArgs = new StatusEventArgs();
            // Offset of the byte that completed the last preamble or end frame. It starts at -1.
            long messageStart = -1;

            int len;
            long pos = _stream.Position;
            long eofPos = EndOffset;
            int lastPercent = 0;

            while ((len = _stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                // Progress is reported once per buffer. Adding one to EndOffset keeps an empty
                // stream from causing a division by zero.
                var currentPercent = (int)((pos * 100) / (eofPos + 1));

                if (progressDelegate != null && currentPercent != lastPercent)
                {
                    lastPercent = currentPercent;
                    progArgs.PercentComplete = currentPercent;
                    progressDelegate(this, progArgs);

                    if (progArgs.StopRequested)
                    {
                        break;
                    }
                }

                for (var i = 0; i < len; i++, pos++)
                {
                    var val = buffer[i];

                    if (!messageStarted)
                    {
                        // EndOffset is checked only while waiting for a preamble, so a started
                        // message is followed to its end frame even beyond it.
                        if (pos >= eofPos)
                            return;

                        preambleEnd.Add(val);
                        if (EndsWith(preambleEnd, framing.Preamble))
                        {
                            messageStarted = true;
                            preambleEnd.Reset();
                            messageStart = pos;
                        }
                    }
                    else
                    {
                        messageEnd.Add(val);
                        if (EndsWith(messageEnd, framing.EndFrameBytes))
                        {
                            // Example with an empty StartMessageBytes: a preamble ending at 100
                            // and a two-byte end frame ending at 160 give position 101 and length
                            // 160 - 100 + 0 - 2 = 58, covering bytes 101 to 158.
                            int msgLen = (int)(pos - messageStart + framing.StartMessageBytes.Length - framing.EndFrameBytes.Length);
                            _messages.Add(new StreamedMessage(this, messageStart - framing.StartMessageBytes.Length + 1, msgLen));

                            if (_messages.Count >= maxMessagesToLoad)
                                return;

                            if (framing.Preamble.Length == 0)
                                messageStart = pos;
                            else
                                messageStarted = false;

                            // Resetting the end window keeps the bytes of this end frame from
                            // helping to match the next one.
                            messageEnd.Reset();
                        }
                    }
                }

                // A probe examines only the first buffer, up to 200 KiB, whether or not it found a
                // message.
                if (maxMessagesToLoad == 1) // We loaded one message. We stop.
                    return;
            }

            // Load last message
            if (messageStarted && framing.Preamble.Length > 0)
            {
                // A message still open at the end, possibly with no end frame, runs to the last
                // byte read, capped at the stream length. Without a preamble, no trailing message
                // is added.
                long startOffset = messageStart - framing.StartMessageBytes.Length + 1;
                var count = (int)(Math.Min(pos, _stream.Length) - startOffset);
                _messages.Add(new StreamedMessage(this, startOffset, count));
            }

            if (progressDelegate != null)
            {
                progressDelegate(this, StatusEventArgs.End);
            }
        }

        /// <summary>
        /// Loads HL7 messages using framings around frames removing preamble features.
        /// </summary>
        /// <param name="framing">Message framing.</param>
        /// <param name="progressDelegate">The progress delegate.</param>
        /// <param name="maxMessagesToLoad">The maximum messages to load.</param>
        internal void LoadFramingWithoutPreamble(MessageFraming framing, ProgressDelegate progressDelegate, int maxMessagesToLoad)
        {
            var buffer = new byte[MaxBufferSize];
            var progArgs = new StatusEventArgs();

            // Takes the stream lock itself as well. Monitor locks are re-entrant, so a call from
            // Load, which already holds the lock, does not block.
            lock (_stream)
            {
                var messageStart = -1L;
                long pos = _stream.Position;
                long eofPos = EndOffset;
                // A window the size of the preamble. Each full match ends one message and starts
                // the next, and bytes before the first match are ignored.
                var preambleEndCa = new CircularArray<byte>(framing.Preamble.Length);
                var lastPercent = 0;
                int len;
                while ((len = _stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    var currentPercent = (int)((pos * 100) / (eofPos + 1));

                    if (progressDelegate != null && currentPercent != lastPercent)
                    {
                        lastPercent = currentPercent;
                        progArgs.PercentComplete = currentPercent;
                        progressDelegate(this, progArgs);

                        if (progArgs.StopRequested)
                        {
                            break;
                        }
                    }

                    for (var i = 0; i < len; i++, pos++)
                    {
                        var val = buffer[i];

                        preambleEndCa.Add(val);
                        if (EndsWith(preambleEndCa, framing.Preamble))
                        {
                            if (messageStart != -1L)
                            {
                                // Example with a two-byte StartFrameBytes and an empty
                                // StartMessageBytes: preambles ending at 100 and 300 give position
                                // 101 and length 300 - 100 - 2 = 198. That covers bytes 101 to 298
                                // and stops before the next preamble.
                                int msgLen = (int)(pos - messageStart - framing.StartFrameBytes.Length);
                                _messages.Add(new StreamedMessage(this, messageStart - framing.StartMessageBytes.Length + 1, msgLen));
                                // EndOffset is checked only when a message closes, so the scan can
                                // read past it until the next boundary.
                                if (_messages.Count >= maxMessagesToLoad || pos > eofPos)
                                    return;
                            }
                            messageStart = pos;
                        }
                    }

                    // A probe examines only the first buffer, whether or not a boundary pair was
                    // found.
                    if (maxMessagesToLoad == 1) // We loaded one message. We stop.
                        return;
                }

                // Load last message
                if (messageStart != -1L)
                {
                    // The last message runs to the end of the data read. Example with an empty
                    // StartMessageBytes: messageStart 300 and pos 400 after the loop give position
                    // 301 and 400 - 300 + 0 - 1 = 99 bytes, covering 301 to 399.
                    int count = (int)(pos - messageStart + framing.StartMessageBytes.Length - 1);
                    _messages.Add(new StreamedMessage(this, messageStart - framing.StartMessageBytes.Length + 1, count));
                }
            }

            if (progressDelegate != null)
            {
                progressDelegate(this, StatusEventArgs.End);
            }
        }

        /// <summary>
        /// Gets a value indicating whether bufer begins with the specified sequence.
        /// </summary>
        /// <param name="readStream">Buffer to check.</param>
        /// <param name="sequence">Sequence.</param>
        /// <returns>true is buffer starts with given sequence; otherwise false.</returns>
        private static bool EndsWith(CircularArray<byte> readStream, byte[] sequence)
        {
            // Compares the window's elements at indices 0 to n-1 with the sequence. The callers
            // here create each window with the sequence's length as capacity, so a match needs a
            // full window. An empty sequence would match any window, and these callers test only
            // non-empty preambles and end frames.
            var seqLen = sequence.Length;
            var bufLen = readStream.Count;

            if (seqLen > bufLen)
                return false;

            for (var i = 0; i < sequence.Length; i++)
            {
                if ((byte)readStream[i] != sequence[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Loads new messages from the source.
        /// </summary>
        /// <param name="progressDelegate">Progress delegage.</param>
        /// <param name="messageToRemove">Message to remove.</param>
        /// <returns>Loading result.</returns>
        public LoadNewMessagesReturnType LoadNewMessages(ProgressDelegate progressDelegate, out IMessage messageToRemove)
        {
            lock (_stream)
            {
                messageToRemove = null;

                // A closed source, or a stream whose length equals the last one seen, reports no
                // change without reading anything.
                if (_disposed || _stream.Length == _lastLen)
                {
                    return LoadNewMessagesReturnType.NoChange;
                }

                // With nothing loaded, or a stream that shrank, everything is reloaded. The list
                // is cleared first, so Load fills an empty list.
                if (_messages.Count == 0 || _stream.Length < _lastLen)
                {
                    // _lastLen is reset here, and LoadMessages sets it again to the new length.
                    // Load then seeks to StartOffset itself.
                    _stream.Position = _lastLen = 0;
                    _messages.Clear();
                    Load(progressDelegate);
                    return LoadNewMessagesReturnType.MessagesRemoved;
                }

                // The last message may have been cut short by the previous scan. It is handed to
                // the caller and re-read together with whatever follows it.
                messageToRemove = _messages.Last();
                _messages.Clear();
                // Rescans from just before the old last message so its start frame is seen again.
                // For a message at 5,000 with a one-byte start frame the rescan starts at 4,998,
                // and it never starts below zero.
                long fromPos = Math.Max(0L,
                    messageToRemove.Position - Framing.StartFrameBytes.Length - 1);
                // Afterwards Messages holds only the re-read tail, not the earlier messages.
                LoadMessages(Framing, progressDelegate, fromPos, int.MaxValue);
                if (_messages.Count > 0)
                    return LoadNewMessagesReturnType.MessagesAdded;

                // This really shouldn't happen that we end up with zero messages,
                // restart from the beginning.
                _stream.Position = _lastLen = 0;
                // Falls back to a full reload from StartOffset when the rescan found nothing.
                Load(progressDelegate);
                return LoadNewMessagesReturnType.MessagesRemoved;
            }
        }

        /// <summary>
        /// Determines if the framing specifies automatic opening.
        /// </summary>
        /// <param name="c">Framing to check.</param>
        /// <returns>true if framing is auto opeining; otherwise false.</returns>
        private static bool DetermineIfIsAutoOpeningFraming(MessageFraming c)
        {
            // Used as the filter that picks which common framings the probe in Load tries.
            return c.IsAutoOpen;
        }

        /// <summary>
        /// Defines binary scan mode.
        /// </summary>
        private enum MessageDetectionMode
        {
            /// <summary>
            /// Indicates unsage but fast detection mode. In this mode escape sequences or binary character
            /// at the start of the line (after <cr>)  are treated as message headers.
            /// </summary>
            BinaryScanDefault = 0,

            /// <summary>
            /// The mode adds restriction to the message detection. If binary header is found
            /// the algorithm continues to search for next message until it finds EOF or next valid HL7 message header.
            /// </summary>
            BinaryScanStrict = 1,

            /// <summary>
            /// Preamble detection. Only framing around the preamble will be checked.
            /// </summary>
            FramingOnly = 2,

            /// <summary>
            /// Strict preamble & framing detection. The combination of above two framings are checked.
            /// </summary>
            FramingOnlyNoPreamble = 3
        }
    }
}
