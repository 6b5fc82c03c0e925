/*
 * Indexes HL7 messages held in a readable, seekable stream without keeping their text in memory:
 * each loaded message is a StreamedMessage that records only a byte position and size, and its
 * text is read back on demand through GetMessageData or GetRawMessageData. Load picks a
 * MessageFraming, probing the auto-open common framings against the first message when none is
 * set, and then hands off to one of several byte scanners. These scanners walk the stream in 200
 * KB windows looking for MSH headers, frame bytes or preambles. WriteMessage and WriteSegment
 * append to the end of the same stream. LoadNewMessages compares the stream length with the size
 * last seen, then either rescans from the final known message or reloads everything. Most public
 * methods lock the stream object, and the detection mode chosen during a one-message probe is
 * remembered for later full loads.
 */
namespace Alrora.Core.HL7
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    public class StreamSource : IDisposable
    {
        /// <summary>
        /// Size of each scan window. When a full window is refilled, the scanners keep its last 100
        /// bytes, so each refill reads ReadBufferSize - 100 = 204,700 new bytes.
        /// </summary>
        private const int ReadBufferSize = 200 * 1024;
        /// <summary>
        /// MSH header with the default delimiters. Load searches for a second copy of it, starting
        /// after the first header's length, to tell whether a probed framing merged several
        /// messages into the first one.
        /// </summary>
        private const string _standardMessageStart = "MSH|^~\\&|";
        /// <summary>
        /// Starts with capacity zero, and the private Load uses that zero to presize the list only
        /// once. Close sets this field to null, and every scanner appends directly to it.
        /// </summary>
        private List<IMessage> _messages = new List<IMessage>(0);
        private string _description;
        private bool _disposed;
        /// <summary>
        /// A value of zero or less means the scan runs to the current end of the stream; see
        /// EndOffset.
        /// </summary>
        private long _endOffset;
        /// <summary>
        /// Stream length recorded after the last load or write. LoadNewMessages compares it with
        /// the current length to notice appended or truncated data.
        /// </summary>
        private long _lastStreamSize;
        /// <summary>
        /// Besides holding the data, this object is the lock that serializes reads, writes and
        /// scans, because all of them move the shared Position.
        /// </summary>
        protected Stream _stream;
        /// <summary>
        /// The scanner chosen by the one-message probe of default framing; later loads of more
        /// messages reuse it. Relaxed is the enum's zero value, so it is the mode before any probe
        /// has run.
        /// </summary>
        private MessageDetectionMode _messageDetectionMode;

        /// <summary>
        /// Passing DateTime.MinValue makes the main constructor take the file's creation time when
        /// the path exists.
        /// </summary>
        public StreamSource(string path, Stream stream)
            : this(path, stream, DateTime.MinValue)
        {
        }

        /// <summary>
        /// Shared empty source over a zero-length, read-only MemoryStream. Such a stream is
        /// readable and seekable, so it passes the constructor's check, and the empty path makes
        /// File.Exists return false, so CreatedDateTime stays MinValue.
        /// </summary>
        public static readonly StreamSource Empty = new StreamSource(string.Empty, new MemoryStream(new byte[0], false)) { Framing = MessageFraming.Default };

        /// <summary>
        /// Order matters: String.Split tries the separators in this order at each position, so
        /// "\r\n" is taken as one line break instead of a CR break followed by an LF break.
        /// </summary>
        private static readonly string[] LineSplitCharacters = new string[] { "\r\n", "\n", "\r" };

        /// <summary>
        /// Requires a stream that can both seek and read, because every scanner sets Position and
        /// later reads go back to stored offsets.
        /// </summary>
        public StreamSource(string path, Stream stream, DateTime createdDateTime)
        {
            this.LoadErrors = new List<string>(0);

            // The check runs before any other state is assigned, so a rejected stream leaves only
            // LoadErrors initialized.
            if (!stream.CanSeek || !stream.CanRead)
            {
                throw new ArgumentException("Stream must be readable and seekable");
            }

            this._stream = stream;
            this.Path = path;
            this.CreatedDateTime = createdDateTime;
            // Only a MinValue timestamp is replaced by the file's creation time; an explicit
            // timestamp is kept even when the file exists.
            if (this.CreatedDateTime == DateTime.MinValue && File.Exists(path))
            {
                this.CreatedDateTime = File.GetCreationTime(path);
            }

            // EndOffset set to 0 makes its getter report the live stream length, so by default a
            // load scans to the end of the stream.
            this.EndOffset = this.StartOffset = 0;
            this.MaximumMessagesToLoad = int.MaxValue;
            // Limit of 5 * 1024 * 1024 = 5,242,880 bytes.
            this.MaximumMessageSize = 5 * 1024 * 1024;
        }

        /// <summary>
        /// When an Owner is set, Dispose leaves the stream open, so Close must be called directly
        /// to release it.
        /// </summary>
        public MessageCollection Owner
        {
            get;
            set;
        }

        /// <summary>
        /// Used by the single-argument Load as the message limit.
        /// </summary>
        public int MaximumMessagesToLoad
        {
            get;
            set;
        }

        private int MaximumMessageSize
        {
            get;
            set;
        }

        /// <summary>
        /// Starting byte used by the Load overloads that take no explicit offset.
        /// </summary>
        public long StartOffset
        {
            get;
            set;
        }

        /// <summary>
        /// Scanners stop looking for new messages once their position reaches this value. For
        /// example, a 1,000-byte stream with _endOffset 0 gives 1,000; setting 600 restricts the
        /// scan to the first 600 bytes.
        /// </summary>
        public long EndOffset
        {
            get
            {
                if (this._endOffset <= 0)
                {
                    return this._stream.Length;
                }
                else
                {
                    return this._endOffset;
                }
            }

            set
            {
                this._endOffset = value;
            }
        }

        /// <summary>
        /// Static, so it applies to every instance. It is read only when default framing is probed
        /// for one message, where it picks the strict default-encoding scanner over the relaxed
        /// one.
        /// </summary>
        public static bool UseStrictDetectionMode
        {
            get;
            set;
        }

        public List<string> LoadErrors
        {
            get;
            private set;
        }

        /// <summary>
        /// Falls back to the text after the last platform directory separator. For example, with
        /// '\' as separator, "C:\data\in.hl7" gives LastIndexOf 7, sepIndex 8 and "in.hl7".
        /// </summary>
        public string Description
        {
            get
            {
                // The computed name is cached. Assigning null through the setter causes it to be
                // recomputed from Path on the next read.
                if (this._description == null)
                {
                    // When no platform separator is found, LastIndexOf gives -1 and sepIndex 0, so
                    // Path.GetFileName handles the path instead.
                    int sepIndex = this.Path.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1;
                    this._description = sepIndex > 0 ? this.Path.Substring(sepIndex, this.Path.Length - sepIndex) : System.IO.Path.GetFileName(this.Path);
                }

                return this._description;
            }

            set
            {
                this._description = value;
            }
        }

        /// <summary>
        /// Returns the underlying stream itself, whose Position is moved by every read, write and
        /// scan in this class.
        /// </summary>
        public Stream Stream
        {
            get
            {
                return this._stream;
            }
        }

        public string Path
        {
            get;
            private set;
        }

        /// <summary>
        /// Decides how message boundaries are found and how bytes are decoded. Load fills it in
        /// when it is null, and SetEncodingFromMSHofFirstMessage may change its Encoding.
        /// </summary>
        public MessageFraming Framing
        {
            get;
            set;
        }

        public DateTime CreatedDateTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the live list, not a copy. Loads, LoadNewMessages and WriteMessage change it in
        /// place.
        /// </summary>
        public List<IMessage> Messages
        {
            get
            {
                return this._messages;
            }
        }

        /// <summary>
        /// Closes only sources without an Owner.
        /// </summary>
        public void Dispose()
        {
            if (this.Owner == null)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Guarded by _disposed, so repeated calls close the stream only once. Afterwards the
        /// readers return an empty array or an empty string instead of touching the closed stream.
        /// </summary>
        public virtual void Close()
        {
            if (!this._disposed)
            {
                this._messages = null;
                this._disposed = true;
                this._stream.Close();
            }
        }

        /// <summary>
        /// Locks the stream because the read below repositions it, which would disturb a scan or
        /// write running at the same time.
        /// </summary>
        public byte[] GetRawMessageData(IMessage message)
        {
            lock (this._stream)
            {
                return this.GetMessageBytesInternal(message);
            }
        }

        /// <summary>
        /// Same locking as GetRawMessageData. The decoding, replacement and line-ending work
        /// happens in GetMessageStringInternal.
        /// </summary>
        public virtual string GetMessageData(IMessage message)
        {
            lock (this._stream)
            {
                return this.GetMessageStringInternal(message);
            }
        }

        /// <summary>
        /// Copies message.Size bytes starting at message.Position with a single Read call. No
        /// framing, encoding or replacement is applied.
        /// </summary>
        private byte[] GetMessageBytesInternal(IMessage message)
        {
            if (this._disposed)
            {
                return new byte[0];
            }

            byte[] msgBytes = new byte[message.Size];
            this._stream.Position = message.Position;
            this._stream.Read(msgBytes, 0, message.Size);
            return msgBytes;
        }

        /// <summary>
        /// Reads the message bytes and decodes them with the framing's Encoding. It then runs the
        /// framing's string replacements and converts line endings so that segments end in a lone
        /// '\r'. The message must be a StreamedMessage, because the cast below is unchecked.
        /// </summary>
        private string GetMessageStringInternal(IMessage message)
        {
            if (this._disposed)
            {
                return string.Empty;
            }

            MessageCollection owner = this.Owner;
            MessageFraming framing = this.Framing;

            StreamedMessage streamMessage = (StreamedMessage)message;
            byte[] contentBytes = new byte[message.Size];
            this._stream.Position = message.Position;
            this._stream.Read(contentBytes, 0, message.Size);

            // The encoding is the one current at read time, so a change made by
            // SetEncodingFromMSHofFirstMessage affects every later read.
            string sdata = framing.Encoding.GetString(contentBytes);

            // Replacements run in list order, each working on the previous one's output.
            if (framing.StringReplacement != null && framing.StringReplacement.Count > 0)
            {
                framing.StringReplacement.ForEach(sr =>
                    sdata = sr.Replace(sdata)
                    );
            }

            // Line-ending detection runs once per message, and the result is cached in
            // ContentState. AddMessage already sets Set for messages scanned before any 0x0A byte,
            // so those skip both detection and conversion.
            if ((streamMessage.ContentState & DataContentState.Set) == 0)
            {
                streamMessage.ContentState = DataContentState.Set;
                bool detectedLineFeed = false;
                bool detectedCarriageReturn = false;
                // The loop stops at the first letter or digit after a line break, so only the
                // first break is classified. For "MSH|...\r\nPID" it sees '\r', then '\n', then
                // stops at 'P', setting both flags; for "MSH|...\nPID" only the LF flag is set.
                foreach (char c in sdata)
                {
                    if ((detectedLineFeed || detectedCarriageReturn) && char.IsLetterOrDigit(c))
                    {
                        break;
                    }
                    else if (c == '\n')
                    {
                        detectedLineFeed = true;
                    }
                    else if (c == '\r')
                    {
                        detectedCarriageReturn = true;
                    }
                }

                if (detectedLineFeed)
                {
                    streamMessage.ContentState |= DataContentState.DetectedLineFeenNotCarriageReturn;
                }

                if (detectedCarriageReturn)
                {
                    streamMessage.ContentState |= DataContentState.DetectedCarriageReturn;
                }
            }

            // LF without CR turns every '\n' into '\r'. When both were seen, each "\r\n" collapses
            // to "\r", while any lone '\n' elsewhere is left as is. A CR-only message is returned
            // unchanged.
            if ((streamMessage.ContentState & DataContentState.DetectedLineFeenNotCarriageReturn) != 0)
            {
                if ((streamMessage.ContentState & DataContentState.DetectedCarriageReturn) == 0)
                {
                    sdata = sdata.Replace('\n', '\r');
                }
                else
                {
                    sdata = sdata.Replace("\r\n", "\r");
                }
            }

            return sdata;
        }

        /// <summary>
        /// Trims leading control characters and trailing control characters, except a '\r' directly
        /// after the last printable one. It then appends start frame, body and end frame at the
        /// stream's end and adds a StreamedMessage covering only the body.
        /// </summary>
        private static IMessage WriteMessage(ref byte[] buffer, string message, MessageFraming framing, StreamSource source, Stream stream, List<IMessage> messages)
        {
            // trim control chars off the front of the message and incl. \r at end
            int start = 0;
            // Stops at the first non-control character. For an empty or all-control message, start
            // ends equal to Length.
            for (; start < message.Length; start++)
            {
                if (!char.IsControl(message, start))
                {
                    break;
                }
            }

            int end = message.Length - 1;
            // Example: "\n\nMSH|x\r\n" gives start 2 and then end 6, the 'x'. The '\r' at index 7
            // is kept below, so end becomes 7 and count is 6, giving "MSH|x\r". An all-control or
            // empty message ends with count 0, so only the frame bytes are written.
            for (; end > start; end--)
            {
                if (!char.IsControl(message, end))
                {
                    break;
                }
            }

            // leave in \r
            if (end + 1 < message.Length && message[end + 1] == '\r')
            {
                end++;
            }

            int count = end - start + 1;
            // Sizes the buffer for the worst case of the encoding. The buffer is passed by ref so
            // callers can reuse it across calls; it only ever grows.
            int byteCount = framing.Encoding.GetMaxByteCount(count);
            if (buffer == null || buffer.Length < byteCount)
            {
                buffer = new byte[byteCount];
            }

            // The real encoded length, which may be smaller than byteCount, is what gets written
            // and recorded as the message size.
            int bytes = framing.Encoding.GetBytes(message, start, count, buffer, 0);
            lock (stream)
            {
                // seek and write preamble
                stream.Seek(0, SeekOrigin.End);
                stream.Write(framing.StartFrameBytes, 0, framing.StartFrameBytes.Length);

                // Created after the start frame is written, so its position is the first body byte
                // and its size excludes both frames. GetMessageData then reads exactly the body.
                StreamedMessage smesg = new StreamedMessage(source, stream.Position, bytes);

                // write actual data
                stream.Write(buffer, 0, bytes);

                // write trailer
                stream.Write(framing.EndFrameBytes, 0, framing.EndFrameBytes.Length);

                // For the public overload, this list is the instance's own Messages, so the new
                // message is visible right away.
                messages.Add(smesg);

                // Recording the new length stops LoadNewMessages from treating this source's own
                // writes as new data.
                source._lastStreamSize = stream.Length;
                return smesg;
            }
        }

        /// <summary>
        /// Passes this instance's framing, stream and message list to the static helper, which does
        /// the locking.
        /// </summary>
        public IMessage WriteMessage(ref byte[] buffer, string message)
        {
            return WriteMessage(ref buffer, message, this.Framing, this, this._stream, this._messages);
        }

        /// <summary>
        /// Appends encoded text with no framing and without adding anything to Messages. Because
        /// _lastStreamSize is updated, these bytes alone do not trigger LoadNewMessages.
        /// </summary>
        public void WriteSegment(ref byte[] buffer, string segment)
        {
            // Uses the same grow-only buffer scheme as WriteMessage, sized by GetMaxByteCount.
            int byteCount = this.Framing.Encoding.GetMaxByteCount(segment.Length);
            if (buffer == null || buffer.Length < byteCount)
            {
                buffer = new byte[byteCount];
            }

            int bytes = this.Framing.Encoding.GetBytes(segment, 0, segment.Length, buffer, 0);

            lock (this._stream)
            {
                this._stream.Seek(0, SeekOrigin.End);
                this._stream.Write(buffer, 0, bytes);
                this._lastStreamSize = this._stream.Length;
            }
        }

        /// <summary>
        /// Loads from StartOffset up to MaximumMessagesToLoad without clearing the messages already
        /// held.
        /// </summary>
        public void Load(ProgressDelegate progressDelegate)
        {
            this.Load(progressDelegate, false, this.MaximumMessagesToLoad);
        }

        public void Load(ProgressDelegate progressDelegate, bool reset, int maxToLoad)
        {
            this.Load(progressDelegate, reset, this.StartOffset, maxToLoad);
        }

        /// <summary>
        /// Chooses a framing if none is set and then runs the full scan, all under the stream lock.
        /// Nested Load calls take the same lock again, which a Monitor lock permits.
        /// </summary>
        public void Load(ProgressDelegate progressDelegate, bool reset, long startOffset, int maxToLoad)
        {
            lock (this._stream)
            {
                // Without reset, messages found by this load are appended to those already in the
                // list.
                if (reset)
                {
                    this._messages.Clear();
                }

                // Probes each auto-open common framing in turn by loading one message from
                // startOffset. The first candidate whose message passes the checks below is kept.
                if (this.Framing == null)
                {
                    HL7Parser parser = new HL7Parser();
                    foreach (var f in MessageFraming.CommonFramings.Where(f => f.IsAutoOpen))
                    {
                        // Loading with a limit of 1 also records the detection mode when the
                        // candidate is the default framing, and a later full load reuses that
                        // mode.
                        this.Load(f, progressDelegate, startOffset, 1);
                        if (this._messages.Count > 0)
                        {
                            try
                            {
                                // The candidate is assigned before the message text is read. A
                                // rejected candidate is undone by setting Framing back to null.
                                this.Framing = f;
                                string msg = this._messages[0].Data;

                                // A second standard MSH header inside the first message means this
                                // framing did not split messages apart, so the candidate is
                                // dropped and the next one is tried.
                                if (msg.IndexOf(_standardMessageStart, _standardMessageStart.Length, StringComparison.Ordinal) > 0)
                                {
                                    this.Framing = null;
                                    this._messages.Clear();
                                    continue;
                                }

                                // May switch Framing.Encoding to the character set named in MSH-18
                                // before the full load runs.
                                this.SetEncodingFromMSHofFirstMessage();
                                // If this assignment or any step above it throws, the catch clears
                                // the probe results and rejects this framing.
                                parser.Message = msg;
                                // Probe results are discarded so that the full load below starts
                                // again from startOffset.
                                this._messages.Clear();
                                break;
                            }
                            catch
                            {
                                this._messages.Clear();
                                this.Framing = null;
                            }
                        }
                    }
                }

                // If no candidate produced an acceptable first message, default framing is used.
                if (this.Framing == null)
                {
                    this.Framing = MessageFraming.Default;
                }

                this.Load(this.Framing, progressDelegate, startOffset, maxToLoad);
            }
        }

        /// <summary>
        /// Turns one pipe-delimited flat record into ORU^R01 message text. Fields 0 to 10 fill the
        /// PID, ORC and OBR values, field 11 becomes one OBX text segment per line, and any further
        /// fields are attached to a ZZ1 segment. The count becomes a ten-digit control ID, so 42
        /// gives "0000000042".
        /// </summary>
        private static string BuildHL7Message(int count, string msgTxt)
        {
            string msgId = null, errCode = null, msgName = null, pid = null, mrn = null, abnormalFlag = null, dateOfService = null, observationValue = null, orderId = null, resultStatus = null,
                testDate = null;

            var sb = new StringBuilder();
            var obx = new StringBuilder();
            var zz1 = new StringBuilder("ZZ1|");
            EncodingCharacters ec = EncodingCharacters.Default;

            // Tabs are replaced by three spaces before the split, so none remain in the generated
            // segments.
            msgTxt = msgTxt.Replace("\t", "   ");

            var data = msgTxt.Split(new char[] { '|' });
            for (int i = 0; i < data.Length; i++)
            {
                string txt = data[i];

                switch (i)
                {
                    case 0:
                        msgId = txt;
                        break;

                    case 1:
                        msgName = txt;
                        break;

                    case 2:
                        errCode = txt;
                        break;

                    case 3:
                        pid = txt;
                        break;

                    case 4:
                        mrn = txt;
                        break;

                    case 5:
                        // GetDate normalizes the value when it can be parsed and otherwise keeps
                        // the text as given.
                        dateOfService = GetDate(txt);
                        break;

                    case 6:
                        abnormalFlag = txt;
                        break;

                    case 7:
                        observationValue = txt;
                        break;

                    case 8:
                        orderId = txt;
                        break;

                    case 9:
                        resultStatus = txt;
                        break;

                    case 10:
                        testDate = GetDate(txt);
                        break;

                    case 11:
                        // Each line becomes its own numbered OBX segment. For "a\r\nb" the result
                        // is "OBX|1|TXT|||a|\r" and "OBX|2|TXT|||b|\r". Values are escaped with
                        // the default encoding characters, so a '|' or '^' in the text does not
                        // split fields.
                        string[] lines = txt.Split(LineSplitCharacters, StringSplitOptions.None);
                        int lineCount = 0;
                        foreach (string line in lines)
                        {
                            obx.AppendFormat("OBX|{0}|TXT|||{1}|\r", ++lineCount, ec.EscapeValue(line));
                        }

                        break;

                    default:
                        // Extra fields are concatenated straight onto "ZZ1|" with no separator, so
                        // fields "x" and "y" give "ZZ1|xy". The continue only moves on to the next
                        // field.
                        zz1.Append(txt);
                        continue;
                }
            }

            // The MSH timestamp is the current time, not a value from the record.
            sb.AppendFormat("MSH|^~\\&|ISITE|PHILIPS|||{0}||ORU^R01|{1:D10}|P|2.3|\r", HL7DateTime.Now.ToDTM(HL7DateTimeFormat.yyyyMMddHHmmss_ffff, false), count);
            sb.AppendFormat("PID|1||{0}||{1}||{2}|{3}|||||||\r", pid, mrn, dateOfService, abnormalFlag);
            sb.AppendFormat("ORC|1||{0}||CM||\r", msgId);
            // testDate fills three OBR positions. The ZZ1 segment appended below has no trailing
            // '\r'.
            sb.AppendFormat("OBR|1||{0}|{1}||{2}|{2}|||||||||{3}||||||{2}|||{4}|||||||{5}|{6}||||||||\r", msgId, msgName, testDate, observationValue, errCode, orderId, resultStatus);
            sb.Append(obx);
            sb.Append(zz1);
            return sb.ToString();
        }

        /// <summary>
        /// Tries the HL7 date parser first, then a general, culture-dependent DateTimeOffset parse.
        /// Either success is rewritten as yyyyMMddHHmmss without fractions; text that neither
        /// parser accepts is returned unchanged.
        /// </summary>
        private static string GetDate(string date)
        {
            HL7DateTime hl7DateTime;
            if (HL7DateTime.TryParse(date, out hl7DateTime))
            {
                return hl7DateTime.ToDTM(HL7DateTimeFormat.yyyyMMddHHmmss, false);
            }

            DateTimeOffset dateTime;
            if (!DateTimeOffset.TryParse(date, out dateTime))
            {
                return date;
            }

            return new HL7DateTime(dateTime).ToDTM(HL7DateTimeFormat.yyyyMMddHHmmss, false);
        }

        /// <summary>
        /// Positions the stream, presizes the list and then picks a scanner from the framing and
        /// detection mode. It sends a final End progress call and records the stream length for
        /// LoadNewMessages.
        /// </summary>
        private void Load(MessageFraming framing, ProgressDelegate progressDelegate, long startOffset, int maxMessagesToLoad)
        {
            // Every scanner starts reading from the stream's current Position, so this assignment
            // sets where scanning begins.
            this._stream.Position = startOffset;

            if (this._messages.Capacity == 0)
            {
                // rough estimate of the number of messages, used to presize the list
                int approxNumberOfMessages = (int)(this.EndOffset - this._stream.Position) / 5 / 1024;
                if (approxNumberOfMessages > this._messages.Capacity) this._messages.Capacity = approxNumberOfMessages;
            }

            // With default framing, the scanner is chosen only on a one-message probe; larger
            // loads reuse the stored mode. If no probe has run, the mode is still Relaxed.
            if (framing.IsDefaultFraming)
            {
                if (maxMessagesToLoad == 1)
                {
                    if (UseStrictDetectionMode)
                    {
                        this._messageDetectionMode = MessageDetectionMode.DefaultEncoding;
                        this.GetMessagesDefaultStrictEncoding(progressDelegate, maxMessagesToLoad);
                    }
                    else
                    {
                        this._messageDetectionMode = MessageDetectionMode.Relaxed;
                        this.GetMessagesRelaxed(progressDelegate, maxMessagesToLoad);
                    }

                    // Falls back to the learned-delimiter scanner only after the strict
                    // default-encoding scan found nothing. A relaxed result is kept even when it
                    // is empty.
                    if (this._messages.Count == 0 && this._messageDetectionMode != MessageDetectionMode.Relaxed)
                    {
                        // Rewinds to the probe's starting point, because the failed strict scan
                        // has already moved Position forward.
                        this._stream.Position = startOffset;
                        this._messageDetectionMode = MessageDetectionMode.StrictNonDefault;
                        this.GetMessagesNonDefaultStrict(progressDelegate, maxMessagesToLoad);
                    }
                }
                else if (this._messageDetectionMode == MessageDetectionMode.DefaultEncoding)
                {
                    this.GetMessagesDefaultStrictEncoding(progressDelegate, maxMessagesToLoad);
                }
                else if (this._messageDetectionMode == MessageDetectionMode.StrictNonDefault)
                {
                    this.GetMessagesNonDefaultStrict(progressDelegate, maxMessagesToLoad);
                }
                else
                {
                    this.GetMessagesRelaxed(progressDelegate, maxMessagesToLoad);
                }
            }
            else
            {
                // Non-default framings with end-frame bytes use the preamble-and-trailer scanner,
                // and those with only a preamble split messages at each preamble. Framings with
                // neither fall back to the relaxed MSH scan.
                if (framing.EndFrameBytes.Length > 0)
                {
                    this.GetMessagesPreambleAndTrailer(framing, progressDelegate, maxMessagesToLoad);
                }
                else if (framing.Preamble.Length > 0)
                {
                    this.GetMessagesNoTrailer(framing, progressDelegate, maxMessagesToLoad);
                }
                else
                {
                    this._messageDetectionMode = MessageDetectionMode.Relaxed;
                    this.GetMessagesRelaxed(progressDelegate, maxMessagesToLoad);
                }
            }

            if (progressDelegate != null)
            {
                // Each scanner that runs to completion also sends End, so a listener may receive
                // End more than once per load.
                progressDelegate(this, StatusEventArgs.End);
            }
            
            // Recording the length here lets LoadNewMessages return NothingChanged until the
            // stream grows or shrinks.
            this._lastStreamSize = this._stream.Length;
        }

        /// <summary>
        /// Reads the MSH segment of the first loaded message, from its start to the first '\r', and
        /// maps MSH-18 to an encoding name. For example, "8859/1" becomes "iso-8859-1", and an
        /// MSH-20 value containing "2022" overrides everything with iso-2022-jp. Unknown character
        /// sets leave the encoding unchanged, and any exception, such as an unregistered encoding
        /// name, is swallowed.
        /// </summary>
        private void SetEncodingFromMSHofFirstMessage()
        {
            try
            {
                if (this._messages.Count > 0)
                {
                    string msgData = this._messages[0].Data;
                    // Requires a '\r' after index 0. A first message with no such '\r' leaves the
                    // encoding untouched.
                    int endIndex = msgData.IndexOf('\r');
                    if (endIndex > 0)
                    {
                        var testMsg = new HL7Message(msgData.Substring(0, endIndex));
                        MSH msh = testMsg.Segments.FirstOrDefault<MSH>();
                        if (msh != null)
                        {
                            string encodingName = null;

                            string charset = msh.CharacterSet_18.First.Value;
                            if (msh.AlternateCharacterSetHandlingScheme_20.Value.Contains("2022"))
                            {
                                encodingName = "iso-2022-jp";
                            }
                            else if (charset.StartsWith("8859/"))
                            {
                                encodingName = "iso-" + charset.Replace('/', '-');
                            }
                            else
                            {
                                switch (charset)
                                {
                                    case "BIG-5":
                                        encodingName = "big5";
                                        break;
                                    case "CNS 11643-1992":
                                        encodingName = "x-Chinese-CNS";
                                        break;
                                    case "GB 18030-2000":
                                        encodingName = "GB18030";
                                        break;
                                    case "KS X 1001":
                                        encodingName = "iso-2022-kr";
                                        break;
                                    case "UNICODE UTF-8":
                                        encodingName = "utf-8";
                                        break;
                                    case "UNICODE UTF-16":
                                        encodingName = "utf-16";
                                        break;
                                }
                            }

                            if (!string.IsNullOrEmpty(encodingName))
                            {
                                // Changes the Encoding of the Framing object itself, so all later
                                // decoding and writing through this framing uses the new character
                                // set.
                                this.Framing.Encoding = Encoding.GetEncoding(encodingName);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// When the scanner has not seen an LF, marking the content as Set tells
        /// GetMessageStringInternal to skip line-ending detection. The flag comes from the scanner
        /// and, once set, stays set for later messages in the same scan.
        /// </summary>
        private void AddMessage(StreamedMessage msg, bool has0x0A)
        {
            if (!has0x0A)
            {
                msg.ContentState = DataContentState.Set;
            }

            this._messages.Add(msg);
        }

        /// <summary>
        /// Finds messages by spotting "MSH" followed by a non-alphanumeric field separator that
        /// repeats within the next six bytes before any letter or digit. The message ends at a line
        /// break or 0x1C that is not followed by a plausible non-MSH segment name. Delimiters are
        /// learned per header, so non-standard separators work.
        /// </summary>
        internal void GetMessagesRelaxed(ProgressDelegate progressDelegate, int maxMessagesToLoad)
        {
            byte[] buffer = new byte[ReadBufferSize];

            long lastProgress = 0;
            long position = this._stream.Position;

            // set up to scan for MSH
            int state = 1;
            long newMessageStartPosition = 0;
            byte messageSplitter = 0;
            long endOffset = this.EndOffset;

            // set current message, start null
            StreamedMessage activeMessage = null;
            bool has0x0A = false;

            long progressValue;

            int bytesToScan = this._stream.Read(buffer, 0, ReadBufferSize);
            bool bufferIsFull = ReadBufferSize == bytesToScan;
            StatusEventArgs statusArgs = new StatusEventArgs();

            for (int index = 0; index < bytesToScan; index++, position++)
            {
                // Once the end offset is reached, scanning stops only when no message is open; an
                // open message continues to its terminator.
                if (position >= endOffset && activeMessage == null)
                    return;
                int front = bytesToScan - index;
                // have to have at least 10 to guarantee we can identify a message
                if (front == 10)
                {
                    // if we have a full buffer, swap the last 100 to the beginning and read the next 200k
                    if (bufferIsFull)
                    {
                        progressValue = (position * 100) / endOffset;
                        if (progressDelegate != null && (progressValue > lastProgress))
                        {
                            lastProgress = progressValue;
                            statusArgs.PercentComplete = (int)(progressValue);
                            progressDelegate(this, statusArgs);
                            if (statusArgs.StopRequested)
                                break;
                        }

                        // copy the end of the old buffer to the beginning of the new, read next set of values
                        Buffer.BlockCopy(buffer, ReadBufferSize - 100, buffer, 0, 100);
                        int nextRead = this._stream.Read(buffer, 100, ReadBufferSize - 100);
                        index = 90;
                        bytesToScan = nextRead + 100;
                        bufferIsFull = nextRead == ReadBufferSize - 100;
                        // On a short final read, a 0x1C placed just past the data makes lookahead
                        // at the end of the stream see a terminator instead of stale bytes.
                        if (!bufferIsFull)
                        {
                            buffer[bytesToScan] = 0x1C;
                        }
                    }
                }

                byte data = buffer[index];
                switch (data)
                {
                    case 0x0B:
                    case 0x3C:
                    case 0x3E:
                        state = 1;
                        break;

                    // MSH
                    case 0x4D:
                        if (++state != 2)
                        {
                            state = 0;
                        }

                        // Recorded at the 'M' itself, so a message detected from this header
                        // starts at the first byte of "MSH".
                        newMessageStartPosition = position;
                        break;

                    // MSH
                    case 0x53:
                        if (++state != 3)
                        {
                            state = 0;
                        }

                        break;
                    case 0x48:
                        if (++state != 4)
                        {
                            state = 0;
                        }

                        break;

                    // usual end of segment \r \n
                    case 0x0A:
                    case 0x0D:
                    case 0x1C:
                        if (data == 0x0A)
                        {
                            has0x0A = true;
                        }

                        state = 1;
                        if (activeMessage == null)
                        {
                            continue;
                        }

                        // Confirms a segment name only when enough bytes remain for the four-byte
                        // lookahead. CRLF needs one byte more, because the LF is skipped first.
                        bool couldBeSegEnd = front > 3;
                        int offset = index;
                        char keyChar = (char)buffer[++offset];
                        if (data == 0x0D && keyChar == '\n')
                        {
                            // if we got a CR, skip the CR and move to the LF
                            couldBeSegEnd = front > 4;
                            has0x0A = true;
                            keyChar = (char)buffer[++offset];
                        }

                        // now we have the key char (who knows what it is?)
                        char capNameChar = (char)buffer[++offset];
                        char strCntChar = (char)buffer[++offset];

                        // termination can be | \r or 0x1C (in this case, look at next 3 chars after)
                        char termChar = (char)buffer[++offset];
                        // Allows four-character Z segment names, such as "ZABC|", by checking one
                        // byte further for the terminator.
                        if (char.IsLetterOrDigit(termChar) && keyChar == 'Z')
                        {
                            termChar = (char)buffer[++offset];
                        }

                        bool isPossibleSegment = couldBeSegEnd && char.IsLetter(keyChar) && char.IsLetterOrDigit(capNameChar) && char.IsLetterOrDigit(strCntChar) &&
                                                    (termChar == messageSplitter || termChar == 0x0D || termChar == 0x1C);

                        bool isMSH = isPossibleSegment && keyChar == 'M' && capNameChar == 'S' && strCntChar == 'H';
                        // A line break followed by a normal segment name stays inside the message.
                        // Anything else, including a new MSH, ends it.
                        if (isPossibleSegment && !isMSH)
                            continue;

                        // The size includes the terminating byte. A message at 100 that ends at a
                        // CR at 149 gets size 50, so for CRLF the LF is left out.
                        activeMessage.Size = (int)((position - activeMessage.Position) + 1);
                        this.AddMessage(activeMessage, has0x0A);
                        activeMessage = null;
                        // Stops at the message limit, or when the end offset was passed while this
                        // message was open.
                        if (this._messages.Count >= maxMessagesToLoad || position >= endOffset)
                        {
                            return;
                        }
                        break;
                    default:
                        // we are looking for MSH whose final char is our divider char^~\&
                        if (state == 4 && front >= 6 && !char.IsLetterOrDigit((char)data))
                        {
                            for (int peekInd = 1; peekInd <= 6; peekInd++)
                            {
                                byte peek = buffer[index + peekInd];
                                if (char.IsLetterOrDigit((char)peek))
                                {
                                    break;
                                }

                                // ^ ~ \ A <- all same
                                if ((peek == data))
                                {
                                    // The learned separator is also accepted as a segment-name
                                    // terminator when detecting where this message ends.
                                    messageSplitter = data;
                                    activeMessage = new StreamedMessage(this, newMessageStartPosition, 0);
                                }
                            }
                        }

                        // While a message is open, the state is left at 0 so stray 'M', 'S' and
                        // 'H' bytes inside field data cannot form a header until a line break
                        // re-arms the match.
                        state = activeMessage != null ? 0 : 1;
                        continue;
                }
            }

            if (activeMessage != null)
            {
                // An open message runs to the last scanned byte, clamped to the stream length and
                // with no trailing terminator byte added.
                activeMessage.Size = (int)(Math.Min(position, this._stream.Length) - activeMessage.Position);
                this.AddMessage(activeMessage, has0x0A);
            }

            if (progressDelegate != null)
            {
                progressDelegate(this, StatusEventArgs.End);
            }
        }

        /// <summary>
        /// Recognizes only the literal default header "MSH|^~\&amp;|", optionally with '#' before
        /// the second '|'. Each new header ends the previous message at the header's 'M', and line
        /// breaks followed by something other than a segment name also end it. Any exception stops
        /// the scan but keeps the messages found so far.
        /// </summary>
        internal void GetMessagesDefaultStrictEncoding(ProgressDelegate progressDelegate, int maxMessagesToLoad)
        {
            byte[] buffer = new byte[ReadBufferSize];

            long lastProgress = 0;
            long position = this._stream.Position;

            // set up to scan for MSH
            int state = 0;
            long endOffset = this.EndOffset;

            // set current message, start null
            StreamedMessage activeMessage = null;
            bool has0x0A = false;

            long progressValue;

            int bytesToScan = this._stream.Read(buffer, 0, ReadBufferSize);
            bool bufferIsFull = ReadBufferSize == bytesToScan;
            StatusEventArgs statusArgs = new StatusEventArgs();

            try
            {
                // Reaching the end offset returns immediately, before the trailing open-message
                // handling after the loop.
                for (int index = 0; index < bytesToScan; index++, position++)
                {
                    if (position >= endOffset)
                    {
                        return;
                    }

                    int front = bytesToScan - index;

                    // have to have at least 10 to guarantee we can identify a message
                    if (front == 10)
                    {
                        // if we have a full buffer, swap the last 100 to the beginning and read the next 200k
                        if (bufferIsFull)
                        {
                            progressValue = (position * 100) / endOffset;
                            if (progressDelegate != null && (progressValue > lastProgress))
                            {
                                lastProgress = progressValue;
                                statusArgs.PercentComplete = (int)(progressValue);
                                progressDelegate(this, statusArgs);
                                if (statusArgs.StopRequested)
                                    break;
                            }

                            // copy the end of the old buffer to the beginning of the new, read next set of values
                            Buffer.BlockCopy(buffer, ReadBufferSize - 100, buffer, 0, 100);
                            int nextRead = this._stream.Read(buffer, 100, ReadBufferSize - 100);
                            index = 90;
                            bytesToScan = nextRead + 100;
                            bufferIsFull = nextRead == ReadBufferSize - 100;
                            if (!bufferIsFull)
                            {
                                buffer[bytesToScan] = 0x1C;
                            }
                        }
                    }

                    byte data = buffer[index];
                    switch (data)
                    {
                        // MSH
                        case 0x4D:
                            // Each 'M' restarts the header match at state 1, so "MMSH|" still
                            // matches from the second 'M'.
                            state = 1;
                            break;
                        // MSH
                        case 0x53:
                            if (++state != 2)
                            {
                                state = 0;
                            }

                            break;
                        case 0x48:
                            if (++state != 3)
                            {
                                state = 0;
                            }

                            break;
                        //| ^ ~ \\ & #
                        case 0x7C: // |
                            // States count header bytes: M1 S2 H3 |4 ^5 ~6 \7 &8, and the closing
                            // '|' makes 9. With "&#|" the '|' makes 10. Any '|' that neither ends
                            // a full header nor follows "MSH" resets the state to 0.
                            if (++state > 8)
                            {
                                // Backs up to the 'M'. For an 'M' at p, the closing '|' sits at
                                // p+8 with state 9, so p+8-9+1 = p.
                                long newMessageStart = position - state + 1;
                                if (activeMessage != null)
                                {
                                    // The previous message ends just before the new header, so its
                                    // size excludes the 'M'.
                                    activeMessage.Size = (int)(newMessageStart - activeMessage.Position);
                                    this.AddMessage(activeMessage, has0x0A);
                                    if (this._messages.Count >= maxMessagesToLoad)
                                    {
                                        return;
                                    }
                                }

                                activeMessage = new StreamedMessage(this, newMessageStart, 0);
                                state = 0;
                            }
                            else if (state != 4)
                            {
                                state = 0;
                            }

                            break;

                        case 0x5E: // ^
                            if (++state != 5)
                            {
                                state = 0;
                            }

                            break;
                        case 0x7E: // ~
                            if (++state != 6)
                            {
                                state = 0;
                            }

                            break;
                        case 0x5C: // \\
                            if (++state != 7)
                            {
                                state = 0;
                            }

                            break;
                        case 0x26: // &
                            if (++state != 8)
                            {
                                state = 0;
                            }

                            break;
                        case 0x23: // #
                            if (++state != 9)
                            {
                                state = 0;
                            }

                            break;
                        case 0x5F: // _
                        case 0x7B: // {
                        case 0x7D: // }
                        case 0x5D: // ]
                            state = 0;
                            break;
                        //  yes
                        case 0x1C:
                            // A 0x1C outside a message is ignored; inside a message it ends it,
                            // and the 0x1C itself is excluded from the size.
                            if (activeMessage == null)
                            {
                                continue;
                            }

                            activeMessage.Size = (int)(position - activeMessage.Position);
                            this.AddMessage(activeMessage, has0x0A);
                            activeMessage = null;
                            if (this._messages.Count >= maxMessagesToLoad)
                            {
                                return;
                            }

                            break;

                        // usual end of segment \r \n
                        case 0x0A:
                        case 0x0D:
                            has0x0A |= data == 0x0A;
                            if (activeMessage == null)
                            {
                                continue;
                            }

                            bool couldBeSegEnd = front > 3;
                            int offset = index;
                            char keyChar = (char)buffer[++offset];
                            if (data == 0x0D && keyChar == '\n')
                            {
                                // if we got a CR, skip the CR and move to the LF
                                couldBeSegEnd = front > 4;
                                has0x0A = true;
                                keyChar = (char)buffer[++offset];
                            }

                            // now we have the key char (who knows what it is?)
                            char capNameChar = (char)buffer[++offset];
                            char strCntChar = (char)buffer[++offset];

                            // termination can be | \r or 0x1C
                            char termChar = (char)buffer[++offset];

                            // Unlike the relaxed scan, only '|' is accepted after a segment name,
                            // because this mode assumes default delimiters.
                            bool isPossibleSegment = couldBeSegEnd && char.IsLetter(keyChar) && char.IsLetterOrDigit(capNameChar) && char.IsLetterOrDigit(strCntChar) &&
                                                        (termChar == '|' || termChar == 0x0D || termChar == 0x1C);

                            var isMSH = isPossibleSegment && keyChar == 'M' && capNameChar == 'S' && strCntChar == 'H';
                            if (isPossibleSegment && !isMSH)
                            {
                                continue;
                            }

                            // Like the relaxed scan, the size includes the CR or LF that ended the
                            // message.
                            activeMessage.Size = (int)(position - activeMessage.Position + 1);
                            this.AddMessage(activeMessage, has0x0A);
                            activeMessage = null;
                            if (this._messages.Count >= maxMessagesToLoad)
                            {
                                return;
                            }

                            break;

                        default:
                            state = 0;
                            continue;
                    }
                }
            }
            catch (Exception)
            {
            }

            if (activeMessage != null)
            {
                activeMessage.Size = (int)(Math.Min(position, this._stream.Length) - activeMessage.Position);
                this.AddMessage(activeMessage, has0x0A);
            }

            if (progressDelegate != null)
            {
                progressDelegate(this, StatusEventArgs.End);
            }
        }

        /// <summary>
        /// Learns the header's delimiter run from the first header: the separator, four encoding
        /// characters and the separator again, such as "|^~\&amp;|". Later headers must repeat that
        /// exact run. A header found inside an open message closes it and rewinds so the header is
        /// scanned again as the start of the next message.
        /// </summary>
        internal void GetMessagesNonDefaultStrict(ProgressDelegate progressDelegate, int maxMessagesToLoad)
        {
            byte[] mshDividerFull = null;
            List<byte> mshDivider = new List<byte>(10);

            byte[] buffer = new byte[ReadBufferSize];

            long lastProgress = 0;
            long position = this._stream.Position;

            // set up to scan for MSH
            int state = 0;
            // Set at each 'H' while no message is open, and not changed while one is, so during a
            // message it equals the open message's Position.
            long newMessageStartPosition = 0;
            byte messageSplitter = 0;
            long endOffset = this.EndOffset;

            // set current message, start null
            StreamedMessage activeMessage = null;
            bool has0x0A = false;

            long progressValue;

            int bytesToScan = this._stream.Read(buffer, 0, ReadBufferSize);
            bool bufferIsFull = ReadBufferSize == bytesToScan;
            StatusEventArgs statusArgs = new StatusEventArgs();

            try
            {
                for (int index = 0; index < bytesToScan; index++, position++)
                {
                    if (position >= endOffset)
                    {
                        break;
                    }

                    int front = bytesToScan - index;

                    // have to have at least 10 to guarantee we can identify a message
                    if (front == 10)
                    {
                        // if we have a full buffer, swap the last 100 to the beginning and read the next 200k
                        if (bufferIsFull)
                        {
                            progressValue = (position * 100) / endOffset;
                            if (progressDelegate != null && (progressValue > lastProgress))
                            {
                                lastProgress = progressValue;
                                statusArgs.PercentComplete = (int)(progressValue);
                                progressDelegate(this, statusArgs);
                                if (statusArgs.StopRequested)
                                    break;
                            }

                            // copy the end of the old buffer to the beginning of the new, read next set of values
                            Buffer.BlockCopy(buffer, ReadBufferSize - 100, buffer, 0, 100);
                            int nextRead = this._stream.Read(buffer, 100, ReadBufferSize - 100);
                            index = 90;
                            bytesToScan = nextRead + 100;
                            bufferIsFull = nextRead == ReadBufferSize - 100;
                            if (!bufferIsFull)
                            {
                                buffer[bytesToScan] = 0x1C;
                            }
                        }
                    }

                    byte data = buffer[index];
                    if (activeMessage == null)
                    {
                        switch (data)
                        {
                            case 0x0B:
                            case 0x3C:
                            case 0x3E:
                                state = 1;
                                break;

                            case 0x4D:
                                state = 1;
                                break;
                            case 0x53:
                                if (++state != 2)
                                {
                                    state = 0;
                                }

                                break;
                            case 0x48:
                                if (++state != 3)
                                {
                                    state = 0;
                                }

                                // The 'H' is two bytes after the 'M', so position - 2 is where the
                                // new message starts.
                                newMessageStartPosition = position - 2;
                                break;

                            default:
                                // With fewer than six bytes left, the delimiter lookahead cannot
                                // be done, so the scan ends.
                                if (front < 6)
                                {
                                    return;
                                }

                                if (state == 3 && !char.IsLetterOrDigit((char)data))
                                {
                                    if (mshDividerFull != null)
                                    {
                                        // After the first header, only the exact learned delimiter
                                        // run starts a message.
                                        if (buffer.StartsWith(index, mshDividerFull))
                                        {
                                            activeMessage = new StreamedMessage(this, newMessageStartPosition, 0);
                                        }
                                    }
                                    else
                                    {
                                        mshDivider.Clear();
                                        mshDivider.Add(data);

                                        // Each peek raises state from 4 to 8. An early repeat of
                                        // the separator, or any letter or digit, stops collection.
                                        // A repeat at the fifth peek (state 8) confirms the run:
                                        // "|^~\&|" qualifies, while "|^~\&#|" does not, because
                                        // its fifth peek is '#'.
                                        for (int peekInd = 1; peekInd < 6; peekInd++)
                                        {
                                            state++;
                                            byte peek = buffer[index + peekInd];

                                            if (char.IsLetterOrDigit((char)peek) || (state <= 7 && data == peek))
                                            {
                                                // the delimiters end here
                                                break;
                                            }

                                            mshDivider.Add(peek);

                                            // the field separator repeats after the encoding characters
                                            if (state > 7 && peek == data)
                                            {
                                                messageSplitter = data;
                                                mshDividerFull = mshDivider.ToArray();

                                                activeMessage = new StreamedMessage(this, newMessageStartPosition, 0);
                                                break;
                                            }
                                        }
                                    }
                                }

                                state = 0;
                                break;
                        }
                    }
                    else
                    {
                        switch (data)
                        {
                            // MSH
                            case 0x4D:
                                state = 1;
                                break;
                            case 0x53:
                                if (++state != 2)
                                {
                                    state = 0;
                                }

                                break;
                            case 0x48:
                                if (++state != 3)
                                {
                                    state = 0;
                                }

                                break;

                            case 0x1C:
                                activeMessage.Size = (int)(position - activeMessage.Position);
                                this.AddMessage(activeMessage, has0x0A);
                                activeMessage = null;
                                if (this._messages.Count >= maxMessagesToLoad)
                                {
                                    return;
                                }

                                break;

                            // usual end of segment \r \n
                            case 0x0A:
                            case 0x0D:
                                if (data == 0x0A)
                                {
                                    has0x0A = true;
                                }

                                bool couldBeSegEnd = front > 3;
                                int offset = index;
                                char keyChar = (char)buffer[++offset];
                                // Checks for LF after any break, so CRLF as well as LF LF is
                                // stepped over before reading the segment name.
                                if (keyChar == '\n')
                                {
                                    // if we got a CR, skip the CR and move to the LF
                                    couldBeSegEnd = front > 4;
                                    has0x0A = true;
                                    keyChar = (char)buffer[++offset];
                                }

                                // now we have the key char (who knows what it is?)
                                char capNameChar = (char)buffer[++offset];
                                char strCntChar = (char)buffer[++offset];

                                // termination can be the field separator, \r or 0x1C
                                char termChar = (char)buffer[++offset];

                                bool isPossibleSegment = couldBeSegEnd && char.IsLetter(keyChar) && char.IsLetterOrDigit(capNameChar) && char.IsLetterOrDigit(strCntChar) &&
                                                            (termChar == messageSplitter || termChar == 0x0D || termChar == 0x1C);

                                var isMSH = isPossibleSegment && keyChar == 'M' && capNameChar == 'S' && strCntChar == 'H';
                                if (isPossibleSegment && !isMSH)
                                {
                                    continue;
                                }

                                activeMessage.Size = (int)(position - activeMessage.Position + 1);
                                this.AddMessage(activeMessage, has0x0A);
                                if (this._messages.Count >= maxMessagesToLoad)
                                {
                                    return;
                                }

                                activeMessage = null;
                                state = 0;
                                break;

                            default:
                                // A byte continues the message unless it is the learned separator
                                // right after "MSH" and starts the full delimiter run, which marks
                                // a header inside the open message.
                                if (state != 3 || data != messageSplitter || front < mshDividerFull.Length || !buffer.StartsWith(index, mshDividerFull))
                                {
                                    continue;
                                }

                                // Ends the message at the new header's 'M'. With an open message
                                // at 100 and the separator at 503, the size is 503 - 100 - 3 =
                                // 400, which stops just before the 'M' at 500.
                                activeMessage.Size = (int)(position - newMessageStartPosition - 3);
                                this.AddMessage(activeMessage, has0x0A);

                                if (this._messages.Count >= maxMessagesToLoad)
                                {
                                    return;
                                }

                                activeMessage = null;
                                // Backing up four bytes, then taking the loop increment, resumes
                                // at the 'M' with no message open, so the header branch opens the
                                // next message there.
                                index = index - 4;
                                position = position - 4;
                                state = 0;
                                continue;
                        }
                    }
                }
            }
            catch
            {
            }

            if (activeMessage != null)
            {
                activeMessage.Size = (int)(Math.Min(position, this._stream.Length) - activeMessage.Position);
                this.AddMessage(activeMessage, has0x0A);
            }

            if (progressDelegate != null)
            {
                progressDelegate(this, StatusEventArgs.End);
            }
        }

        /// <summary>
        /// Finds messages as a preamble followed by a body that ends with the end-frame bytes,
        /// matching each pattern against the last bytes seen. hasPreamble means no preamble is
        /// awaited: it starts true when the framing has none, so messages then run from trailer to
        /// trailer. A preamble with no trailer before the end of the stream still yields a final
        /// message.
        /// </summary>
        internal void GetMessagesPreambleAndTrailer(MessageFraming framing, ProgressDelegate progressDelegate, int maxMessagesToLoad)
        {
            byte[] buffer = new byte[ReadBufferSize];
            bool hasPreamble = framing.Preamble.Length == 0;

            CircularArray<byte> preBuffer = new CircularArray<byte>(framing.Preamble.Length);
            CircularArray<byte> postBuffer = new CircularArray<byte>(framing.EndFrameBytes.Length);

            StatusEventArgs statusArgs = new StatusEventArgs();
            int cnt;
            // With no preamble, the first message starts at the initial Position minus the
            // StartMessageBytes length.
            long start = this._stream.Position - 1;

            var position = this._stream.Position;
            var endOffset = this.EndOffset;
            int lastProgress = 0;

            while ((cnt = this._stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                // Progress is reported once per read chunk. Adding 1 to the divisor avoids
                // division by zero when the end offset is 0.
                int progress = (int)((position * 100) / (endOffset + 1));
                if ((progressDelegate != null) && (progress != lastProgress))
                {
                    lastProgress = progress;
                    statusArgs.PercentComplete = progress;
                    progressDelegate(this, statusArgs);
                    if (statusArgs.StopRequested)
                        break;
                }

                for (int index = 0; index < cnt; index++, position++)
                {
                    byte data = buffer[index];
                    if (!hasPreamble)
                    {
                        // The end offset is checked only while waiting for a preamble, so a
                        // message already started is read to its trailer.
                        if (position >= endOffset)
                        {
                            return;
                        }

                        preBuffer.Add(data);

                        if (!Compare(preBuffer, framing.Preamble))
                        {
                            continue;
                        }

                        hasPreamble = true;
                        preBuffer.Reset();
                        // start is the last preamble byte; the message position is computed from
                        // it below.
                        start = position;
                        continue;
                    }

                    postBuffer.Add(data);

                    if (!Compare(postBuffer, framing.EndFrameBytes))
                    {
                        continue;
                    }

                    // Example with empty StartMessageBytes and a two-byte trailer: a preamble at
                    // 10 gives start 10, and a trailer at 61 and 62 matches at 62. The size is
                    // then 62 - 10 - 2 = 50, and the position 10 + 1 = 11 covers bytes 11 to 60.
                    long size = position - start + framing.StartMessageBytes.Length - framing.EndFrameBytes.Length;
                    this._messages.Add(new StreamedMessage(this, start - framing.StartMessageBytes.Length + 1, (int)size));
                    if (this._messages.Count >= maxMessagesToLoad)
                    {
                        return;
                    }

                    // Without a preamble the next body starts right after this trailer; with one,
                    // scanning waits for the next preamble.
                    if (framing.Preamble.Length == 0)
                    {
                        start = position;
                    }
                    else
                    {
                        hasPreamble = false;
                    }

                    postBuffer.Reset();
                } // end reading segment

                // A one-message probe reads only the first chunk, so no message is returned when
                // none ends within the first ReadBufferSize bytes.
                if (maxMessagesToLoad == 1)
                {
                    return;
                }
            } // end stream read

            if (hasPreamble && framing.Preamble.Length > 0)
            {
                long startPosition = start - framing.StartMessageBytes.Length + 1;
                int size = (int)(Math.Min(position, this._stream.Length) - startPosition);

                this._messages.Add(new StreamedMessage(this, startPosition, size));
            }

            if (progressDelegate != null)
            {
                progressDelegate(this, StatusEventArgs.End);
            }
        }

        /// <summary>
        /// Splits the stream at every occurrence of the preamble. Each preamble closes the message
        /// that began after the previous one, and whatever follows the last preamble becomes the
        /// final message. start is -1 until the first preamble is found, so bytes before it are
        /// never part of a message.
        /// </summary>
        internal void GetMessagesNoTrailer(MessageFraming framing, ProgressDelegate progressDelegate, int maxMessagesToLoad)
        {
            byte[] buffer = new byte[ReadBufferSize];

            StatusEventArgs statusArgs = new StatusEventArgs();

            long start;

            // Reentrant with the lock already held by Load, because a Monitor lock may be taken
            // again by the same thread.
            lock (this._stream)
            {
                start = -1;
                var position = this._stream.Position;
                var endOffset = this.EndOffset;
                CircularArray<byte> preBuffer = new CircularArray<byte>(framing.Preamble.Length);

                int cnt;
                int lastProgress = 0;
                while ((cnt = this._stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    var progress = (int)((position * 100) / (endOffset + 1));
                    if ((progressDelegate != null) && (progress != lastProgress))
                    {
                        lastProgress = progress;
                        statusArgs.PercentComplete = progress;
                        progressDelegate(this, statusArgs);
                        if (statusArgs.StopRequested)
                            break;
                    }

                    for (int index = 0; index < cnt; index++, position++)
                    {
                        var data = buffer[index];

                        preBuffer.Add(data);

                        if (!Compare(preBuffer, framing.Preamble))
                        {
                            continue;
                        }

                        if (start != -1)
                        {
                            // Example with StartFrameBytes equal to a three-byte preamble and
                            // empty StartMessageBytes: the first preamble ends at 2, so start is
                            // 2. The next preamble ends at 52, so the size is 52 - 2 - 3 = 47, and
                            // the position 3 covers bytes 3 to 49.
                            var size = (int)(position - start - framing.StartFrameBytes.Length);
                            this._messages.Add(new StreamedMessage(this, start - framing.StartMessageBytes.Length + 1, size));

                            if (this._messages.Count >= maxMessagesToLoad || position > endOffset)
                            {
                                return;
                            }
                        }

                        start = position;
                    }

                    if (maxMessagesToLoad == 1)
                    {
                        break;
                    }
                }

                // Add the last message
                if (start != -1)
                {
                    // After the loop, position is just past the last byte read. With the same
                    // framing and a 100-byte stream, a start of 52 gives 100 - 52 - 1 = 47 bytes
                    // from 53, ending one byte short of the stream's end.
                    var size = (int)(position - start + framing.StartMessageBytes.Length - 1);
                    this._messages.Add(new StreamedMessage(this, start - framing.StartMessageBytes.Length + 1, size));
                }
            }

            if (progressDelegate != null)
            {
                progressDelegate(this, StatusEventArgs.End);
            }
        }

        /// <summary>
        /// Returns false until buffer1 holds at least as many bytes as the pattern, then compares
        /// index by index from 0 over the pattern's length.
        /// </summary>
        private static bool Compare(CircularArray<byte> buffer1, byte[] buffer2)
        {
            if (buffer2.Length > buffer1.Count)
            {
                return false;
            }

            // buffer1 represents the tail of the full buffer
            // buffer2 is the full buffer
            for (int index = 0; index < buffer2.Length; index++)
            {
                if (buffer1[index] != buffer2[index])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks for growth or shrinkage since the last load or write. Growth is handled by
        /// rescanning from just before the last known message; an empty list or a shrunk stream
        /// triggers a full reload.
        /// </summary>
        public LoadNewMessagesReturnType LoadNewMessages(ProgressDelegate progressDelegate, out IMessage messageToRemove)
        {
            lock (this._stream)
            {
                messageToRemove = null;

                // An unchanged length, or a closed source, reports NothingChanged and leaves the
                // list alone.
                if (this._disposed || this._stream.Length == this._lastStreamSize)
                {
                    return LoadNewMessagesReturnType.NothingChanged;
                }

                // A shrunk stream invalidates the stored offsets, so the list is cleared and a
                // full Load runs, reported as MessagesRemoved.
                if (this._messages.Count == 0 || this._stream.Length < this._lastStreamSize)
                {
                    // we have no messages, or we truncated - load all
                    this._stream.Position = this._lastStreamSize = 0;
                    this._messages.Clear();
                    this.Load(progressDelegate);
                    return LoadNewMessagesReturnType.MessagesRemoved;
                }

                // capture the last message
                messageToRemove = this._messages.Last();
                this._messages.Clear();

                // Starts one byte before the start frame, clamped at 0. A last message at 1000
                // with a one-byte start frame gives 998.
                long startPosition = Math.Max(0L, messageToRemove.Position - this.Framing.StartFrameBytes.Length - 1);
                // load just messages since the last known position
                this.Load(this.Framing, progressDelegate, startPosition, int.MaxValue);

                if (this._messages.Count > 0)
                {
                    // we found additional message
                    return LoadNewMessagesReturnType.MessagesAdded;
                }

                // we failed to load - load all
                this._stream.Position = this._lastStreamSize = 0;
                this.Load(progressDelegate);
                return LoadNewMessagesReturnType.MessagesRemoved;
            }
        }

        /// <summary>
        /// Result of LoadNewMessages, telling callers whether to keep, append to, or rebuild their
        /// view of Messages.
        /// </summary>
        public enum LoadNewMessagesReturnType
        {
            NothingChanged,
            MessagesAdded,
            MessagesRemoved
        }

        /// <summary>
        /// Scanner choice stored in _messageDetectionMode. Relaxed is the zero value, so it is the
        /// mode of a new instance.
        /// </summary>
        private enum MessageDetectionMode
        {
            Relaxed,
            DefaultEncoding,
            StrictNonDefault,
            PreambleNoTrailer,
            PreambleAndTrailer
        }
    }
}
