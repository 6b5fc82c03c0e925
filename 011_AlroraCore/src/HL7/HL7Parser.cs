/*
 * Parses an HL7 message held as one string. SetMessageData finds the MSH header, reads the
 * delimiters from MSH-1 and MSH-2, and records the start, length and per-name occurrence number of
 * each segment. GetInternalEnumerator then walks one segment character by character, moving a
 * single shared ParserState through field, repeat, component and subcomponent positions and
 * yielding it at each value. Seek and SeekValue find a segment by name and occurrence and run that
 * enumerator up to the wanted position; SeekValue keeps reading to rebuild a whole field or
 * component with its delimiters, and SeekValues repeats such lookups across occurrences and
 * repeats. Problems go into ParserErrors, which every Reset clears, so it only reflects the latest
 * parse or lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using System.Linq;

using System.ComponentModel;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// The state machine for parsing HL7 messages.
    /// </summary>
    public class HL7Parser : IEnumerable<ParserState>, IPathResolver
    {
        /// <summary>
        /// Smallest accepted header: the default constructor parses it, and SetMessageData
        /// substitutes it for a null or empty message, so there is always an MSH segment to read
        /// delimiters from.
        /// </summary>
        private const string hl7CompliantMSHStart = "MSH|^~\\&|\r";
        /// <summary>
        /// Escape character used for ignoring (parsing out) a segment of the message
        /// </summary>
        private const char EscapeFormatCharacter = (char)27;

        #region State         
        /// <summary>
        /// The one ParserState that every enumerator moves and yields; each step overwrites it, so
        /// a caller that keeps a yielded reference sees later positions, not a snapshot.
        /// </summary>
        private readonly ParserState _state;
        /// <summary>
        /// Text being walked: the full message after SetMessageData, or only the value or segment
        /// passed to ParseField and ParseSegment; ParserState.Seek reads values out of it through
        /// Message.
        /// </summary>
        private string _message;
        /// <summary>
        /// Index of the first 'M' found by SetMessageData, taken as the start of MSH;
        /// CalculateEncodingCharacters reads the delimiters relative to it.
        /// </summary>
        private int _segmentStartPosition;
        /// <summary>
        /// Absolute index just past the field separator that closes MSH-2, set by
        /// CalculateEncodingCharacters. The MSH branch of GetInternalEnumerator uses its distance
        /// from _segmentStartPosition to size MSH-2 and start MSH-3 in each MSH segment.
        /// </summary>
        private int _segmentEndPosition;
        /// <summary>
        /// Exclusive end of the useful text: trailing control characters are trimmed except one
        /// carriage return, and EscapePastCharacter never scans beyond it.
        /// </summary>
        private int _realEnd;
        private SeekInfo _lastSeekInfo;
        
        //HL7 characters are sometimes a bit dependant on sender system. This allows us to override the defaults.
        private EncodingCharacters _encodingChars = new EncodingCharacters(false);
        #endregion
        
        #region Metadata
        /// <summary>
        /// When false, GetInternalEnumerator skips empty values that sit in the first component and
        /// first subcomponent; see the test before its yield.
        /// </summary>
        private bool _returnEmptyFields;
        /// <summary>
        /// Segments in message order as found by SetMessageData, each with its 1-based occurrence
        /// number per name; Seek looks them up here.
        /// </summary>
        private List<SegmentLocation> _segments;
        /// <summary>
        /// Readonly, so subscribers to the observable collection stay attached across every Reset
        /// that clears it.
        /// </summary>
        private readonly ObservableCollection<ParserError> _parserErrors = new ObservableCollection<ParserError>();
        #endregion

        #region Initialisation / Setup
        /// <summary>
        /// Starts from the minimal header, so EncodingCharacters and Segments are filled before any
        /// real message is supplied.
        /// </summary>
        public HL7Parser() : this(hl7CompliantMSHStart) { }

        /// <summary>
        /// You can alternatively construct an HL7Parser with <param name="message"/>.
        /// </summary>
        public HL7Parser(string message)
        {
            // Segments and _state must exist before Message is assigned, because SetMessageData
            // clears Segments and Reset writes to _state.
            LastSeekInfo = new SeekInfo();
            Segments = new List<SegmentLocation>(50);
            _state = new ParserState(this);

            // Runs the full parse and throws ParserException if any error was recorded.
            Message = message;
        }

        /// <summary>
        /// Used to set Message from an HL7Parser constructor.
        /// Throws a ParserException when the message contains an error.
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                // Parses before validating; SetMessageData clears ParserErrors first, so only
                // problems found in this message are checked below.
                SetMessageData(value);
                //Validation - 
                var messageError = ParserErrors.FirstOrDefault(je => je.IsError);
                // Only entries with IsError cause the throw; warnings, such as a valid four-letter
                // segment name, leave the parse in place.
                if (messageError != null)
                    throw new ParserException(messageError);
            }        
        }
        /// <summary>
        /// Sets the message and splits it into segments.
        /// </summary>
        public void SetMessageData(string value, int stopAfterParsingCountSegments = -1)
        {
            // A null or empty message falls back to the default header instead of failing.
            _message = string.IsNullOrEmpty(value) ? hl7CompliantMSHStart : value;
            Segments.Clear();
            // Reset also clears ParserErrors and returns _state to field 0.
            Reset();
            _segmentStartPosition = 0;

            // Anything before the first 'M' is skipped and never becomes part of a segment; with
            // no 'M' at all the index ends at the message length.
            for (; _segmentStartPosition < _message.Length && _message[_segmentStartPosition] != 'M'; ++_segmentStartPosition) { }

            // A missing MSH is only recorded as an error and parsing carries on; the Message
            // setter is what turns it into an exception.
            if ((_message.Length - _segmentStartPosition) < 3 || _message[_segmentStartPosition + 0] != 'M' || 
                _message[_segmentStartPosition + 1] != 'S' || _message[_segmentStartPosition + 2] != 'H')
            {
                // If there's no MSH...............
                AddParserError("Could not find MSH segment", new HL7Path("MSH-0"), _segmentStartPosition);
            }

            _realEnd = _message.Length;
            // Walks back over trailing control characters: for 'A' followed by a carriage return
            // and a line feed (length 3), _realEnd drops from 3 to 1 and the next step puts the
            // carriage return back, giving 2. Index 0 is never trimmed.
            for (var i = _realEnd - 1; i > 0; i--)
            {
                if (!Char.IsControl(_message[i])) break;
                _realEnd--;
            }
            // Keeps one carriage return after the last content so the final segment still ends on
            // a terminator.
            if (_realEnd < _message.Length && _message[_realEnd] == '\r') _realEnd++;

            try
            {
                // Reads MSH-1 and MSH-2 and returns the index just past the separator closing
                // MSH-2; a message too short for this makes the string indexer throw, which is
                // caught below and recorded, leaving _segmentEndPosition at its earlier value.
                _segmentEndPosition = CalculateEncodingCharacters();
            }
            catch (Exception)
            {
                AddParserError("Could not parse encoding characters", new HL7Path("MSH-2"), _segmentStartPosition + 3, 5);
            }

            // The first segment starts at MSH, not at index 0.
            var lastFoundSegmentStartPosition = _segmentStartPosition;

            // Look for the first control character other than a tab and use it as the segment terminator.
            var position = _segmentStartPosition;
            // The first control character other than a tab after the header becomes the segment terminator; if
            // there is none, EndOfSegment keeps its current value. position is not reset, so the next
            // loop starts on that terminator and closes the first segment there.
            for (; position < _realEnd; position++)
            {
                var c = _message[position];
                if (!Char.IsControl(c) || c == '\t') continue;
                // With lines ending in a carriage return and a line feed, the carriage return
                // becomes the terminator and the line feed is later dropped by AddSegment as the
                // leading control character of the next segment.
                _encodingChars.EndOfSegment = c;
                break;
            }

            // Counts segments per name, ignoring case, to number each occurrence: the second OBX
            // gets 2, and 'obx' and 'OBX' share one count.
            var segNames = new Dictionary<string, int>(20, StringComparer.OrdinalIgnoreCase);

            for (; position < _realEnd; position++)
            {
                var current = _message[position];
                // A carriage return always ends a segment as well, even when another control
                // character was chosen as the terminator.
                if (current != _encodingChars.EndOfSegment && current != '\r')
                    continue;

                AddSegment(segNames, lastFoundSegmentStartPosition, position);
                // A positive limit stops as soon as that many segments are stored, skipping the
                // trailing AddSegment; the default -1 parses everything.
                if (stopAfterParsingCountSegments > 0 && Segments.Count == stopAfterParsingCountSegments)
                    return;

                lastFoundSegmentStartPosition = position + 1;
            }

            // Adds the last segment when the text does not end with a terminator; position equals
            // _realEnd here and AddSegment clamps it.
            AddSegment(segNames, lastFoundSegmentStartPosition, position);
        }

        #endregion

        #region Properties
        public SeekInfo LastSeekInfo
        {
            get { return _lastSeekInfo; }
            private set { _lastSeekInfo = value; }
        }

        /// <summary>
        /// SeekValue sets this to true and leaves it that way.
        /// </summary>
        public bool ReturnEmptyFields
        {
            get { return _returnEmptyFields; }
            set { _returnEmptyFields = value; }
        }

        /// <summary>
        /// Set from MSH by SetMessageData, or replaced by a copy of the caller's characters in
        /// ParseField and ParseSegment.
        /// </summary>
        public EncodingCharacters EncodingCharacters
        {
            get { return _encodingChars; }
        }

        public List<SegmentLocation> Segments
        {
            get { return _segments; }
            private set { _segments = value; }
        }

        /// <summary>
        /// Span of one segment inside Message with its name and 1-based occurrence number among
        /// segments of that name. IsValid is false when HL7Segment.IsSegmentValid rejected it; such
        /// segments stay in Segments and are still enumerated.
        /// </summary>
        public class SegmentLocation
        {
            public SegmentLocation(string message, string segmentName, int segmentRepeat, int startPosition, int length)
            {
                Message = message;
                SegmentName = segmentName;
                SegmentRepeat = segmentRepeat;
                StartPosition = startPosition;
                Length = length;
                IsValid = true;
            }

            public bool IsValid { get; internal set; }
            public string Message { get; private set; }
            public string SegmentName { get; private set; }
            public int SegmentRepeat { get; private set; }
            public int StartPosition { get; private set; }
            public int Length { get; private set; }
            
            /// <summary>
            /// Returns the segment's own text, or an empty string when there is no message or the
            /// length is zero.
            /// </summary>
            public override string ToString()
            {
                if (!string.IsNullOrEmpty(Message))
                {
                    if (Length > 0)
                    {
                        return Message.Substring(StartPosition, Length);
                    }
                }
                return string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// Cleared by every Reset, which SetMessageData, ParseField, the non-MSH path of
        /// ParseSegment, SeekValue and GetEnumerator all call, so it only reflects the most recent
        /// of these.
        /// </summary>
        public ObservableCollection<ParserError> ParserErrors
        {
            get { return _parserErrors; }
        }
        
        /// <summary>
        /// isError false records a warning, which the Message setter ignores; path may be null when
        /// no HL7 position applies.
        /// </summary>
        internal void AddParserError(string message, HL7Path? path, int startIndex, int length = 0, bool isError = true)
        {
            var parserError = new ParserError(message, path, startIndex, length, isError);
            _parserErrors.Add(parserError);

        }
        
        /// <summary>
        /// Set the current message and grab the
        /// parser state for the correct target field.
        /// </summary>
        public IEnumerable<ParserState> ParseField(EncodingCharacters encodingCharacters, string seg, int field, string val)
        {
            // Parses one field value alone: val replaces the message and the state starts at the
            // given field, so the first delimiter is not read as a segment name. For seg 'PID',
            // field 5 and 'Doe^John', enumeration yields PID-5 component 1 'Doe', then component 2
            // 'John'. A seg of 'MSH' runs the MSH branch instead.
            Reset();

            this._message = val; _realEnd = _message.Length;
            // Uses encodingCharacters.Copy() rather than the caller's instance.
            _encodingChars = encodingCharacters.Copy();
            _state.SetState(field, 1, 1, 1);

            // The location has occurrence 0 and is not added to Segments.
            return GetInternalEnumerator(new SegmentLocation(_message, seg, 0, 0, val.Length));
        }

        public IEnumerable<ParserState> ParseSegment(EncodingCharacters encodingCharacters, string segment)
        {
            return ParseSegment(encodingCharacters, segment, 0);
        }

        public IEnumerable<ParserState> ParseSegment(EncodingCharacters encodingCharacters, string segment, int offset)
        {
            // An MSH segment at offset 0 goes through the Message setter: a full parse that may
            // throw, uses the delimiters found in MSH instead of encodingCharacters, and returns
            // this so every segment is enumerated.
            if (offset == 0 && segment.StartsWith("MSH"))
            {
                Message = segment; //might throw an exception
                return this;
            }
            else
            {
                // Any other segment is parsed alone from offset, with _state reset to field 0 so
                // the first value read is treated as the segment name.
                Reset();
                this._message = segment; _realEnd = _message.Length;
            }
            this._encodingChars = encodingCharacters.Copy();

            // The name is the first three characters, so a segment shorter than three characters
            // makes Substring throw; occurrence is fixed at 1.
            return GetInternalEnumerator(new SegmentLocation(_message, segment.Substring(0, 3), 1, offset, _message.Length - offset));
        }

        /// <summary>
        /// Walks one segment and yields _state at every value. MSH is handled first because MSH-1
        /// is the field separator itself and MSH-2 holds the delimiters, so neither may be split
        /// like ordinary fields.
        /// </summary>
        internal IEnumerable<ParserState> GetInternalEnumerator(SegmentLocation segmentLocation)
        {
            // Switches to the segment's own text when a location from another string arrives, so
            // segments listed by SetMessageData can still be read after ParseField or ParseSegment
            // replaced _message.
            if (!ReferenceEquals(_message, segmentLocation.Message))
            {
                _message = segmentLocation.Message;
                _realEnd = _message.Length;
            }

            var segmentStartPosition = segmentLocation.StartPosition;

            #region Initialize - Loop through all of the MSH fields
            _state.Segment = segmentLocation.SegmentName;
            _state.SegmentRepeat = segmentLocation.SegmentRepeat;
            if (_state.Segment == "MSH")
            {
                // Moves the MSH-2 end found by CalculateEncodingCharacters to this segment's
                // position. For 'MSH|^~\&|APP' at index 0, _segmentEndPosition is 9, so the yields
                // are 'MSH' (0,3), '|' (3,1), the four delimiters (4,4), and parsing resumes at 9
                // with field 3.
                var mshEncodingEnd = segmentLocation.StartPosition + _segmentEndPosition - _segmentStartPosition;
                _state.CurrentState = State.Segment;
                _state.SetState(0, 1, 1, 1);
                _state.Seek(segmentStartPosition, 3);

                // The shared state is yielded and then changed, so callers must read it before
                // advancing.
                yield return _state;
                _state.CurrentState = State.Field;

                //Jump ahead to field 1
                segmentStartPosition += 3;
                _state.SetState(1, 1, 1, 1);
                _state.Seek(segmentStartPosition, 1);
                yield return _state;

                _state.SetState(2, 1, 1, 1);
                // Starts one past the separator; the length stops before the separator that closes
                // MSH-2.
                _state.Seek(++segmentStartPosition, mshEncodingEnd - segmentStartPosition - 1);
                yield return _state;

                //Continue after the encoding characters with field 3
                segmentStartPosition = mshEncodingEnd;
                // Field 3 makes the loop below treat the next value as data and not as a segment
                // name.
                _state.SetState(3, 1, 1, 1);
            }

            #endregion Initialize


            // Only a negative start position reaches this; nothing is yielded.
            if (segmentStartPosition < 0)
            {
                /* Nothing to do. */
                yield break;
            }

            #region Iterate from the beginning of the segment on.
            // Exclusive end; the loop runs one step further and treats that step as an
            // end-of-segment delimiter, which flushes the last value.
            var segmentEndPosition = segmentLocation.StartPosition + segmentLocation.Length;
            char current = '\0';
            for (int i = segmentStartPosition; i <= segmentEndPosition; i++)
            {
                current = (i == segmentEndPosition ? _encodingChars.EndOfSegment : _message[i]);

                // Escape Char
                if (current == EscapeFormatCharacter)
                {
                    // EscapePastCharacter returns the index just before the delimiter after the
                    // closing EscapeFormatCharacter, so the loop increment lands on that delimiter
                    // and the skipped text stays inside the current value; Escaped makes Seek pass
                    // it through ParserState.Escape.
                    _state.Escaped = true;
                    i = EscapePastCharacter(i);
                    continue;
                }

                // Other control characters, tabs are kept as values
                if (current < 31 && current != '\t' && current != _encodingChars.EndOfSegment)
                {
                    // Such characters stay inside the value span; they only switch the value to
                    // the escaped path.
                    _state.Escaped = true;
                    continue;
                }

                // Any of the five delimiters closes the value that began at segmentStartPosition.
                if (current == _encodingChars.Field || current == _encodingChars.Component || current == _encodingChars.Repeat ||
                    current == _encodingChars.Subcomponent || current == _encodingChars.EndOfSegment)
                {
                    int lastValueLength = i - segmentStartPosition;

                    #region Find the segment name and ignore it if it's not an expected value.
                    // Field 0 marks the first value of a segment, which is its name.
                    if (_state.Field == 0)
                    {
                        _state.CurrentState = State.Segment;
                        var segNameLength = lastValueLength;
                        var segNameStart = segmentStartPosition;
                        // Leading whitespace is skipped, so ' PID' yields the name 'PID' from
                        // index 1 with length 3.
                        for (; segNameStart < segmentEndPosition && char.IsWhiteSpace(_message[segNameStart]); segNameStart++)
                        {
                            segNameLength--;
                        }

                        //Empty Segment
                        if (segNameStart == segmentEndPosition)
                            yield break;

                        if (segNameLength != 3)
                        {
                            // Four-letter names not starting with 'Z' get a warning and are still
                            // parsed; any other length, or a four-letter name starting with 'Z',
                            // records an error and ends this segment. So 'PIDX' continues and
                            // 'ZPID' stops.
                            var isSegError = segNameLength != 4 || _message[segNameStart] == 'Z';

                            AddParserError(string.Format("Segment '{0}' is not valid according to the HL7 Standard"
                                , _message.Substring(segmentStartPosition, lastValueLength))
                                , null
                                , segmentStartPosition
                                , lastValueLength
                                , isError: isSegError);

                            if (isSegError)
                                yield break;
                        }

                        _state.Seek(segNameStart, segNameLength);
                    }
                    #endregion
                    else
                    {
                        // Escaped values go through ParserState.Escape, which can change their
                        // length.
                        _state.Seek(segmentStartPosition, lastValueLength);

                        if (_state.Escaped)
                        {
                            // The rewritten length is what the emptiness test below uses.
                            lastValueLength = _state.Value.Length;
                        }
                    }

                    // Empty values are yielded only in a later component or subcomponent, or when
                    // ReturnEmptyFields is set. With it false, 'PID|||X' yields only the name and
                    // 'X' as field 3, while 'A^^B' still yields the empty component 2.
                    if (lastValueLength > 0 || _state.Component > 1 || _state.Subcomponent > 1 || _returnEmptyFields)
                    {
                        yield return _state;
                        // Cleared only after a yield; a skipped empty value keeps the flag for the
                        // next one.
                        _state.Escaped = false;
                    }

                    // The next value starts just after this delimiter.
                    segmentStartPosition = i + 1;

                    if (current == _encodingChars.Field)
                    {
                        _state.CurrentState = State.Field;
                        // A new field restarts repeat, component and subcomponent at 1.
                        _state.SetState(_state.Field + 1, 1, 1, 1); // new state
                    }
                    else if (current == _encodingChars.Component)
                    {
                        _state.CurrentState = State.Component;
                        _state.SetState(_state.Field, _state.Repeat, _state.Component + 1, 1); // new state
                    }
                    else if (current == _encodingChars.EndOfSegment)
                    {
                        _state.CurrentState = State.EndOfSegment;
                        // Field 0 makes the next value, in the next segment, a segment name.
                        _state.SetState(0, 1, 1, 1); // new state
                    }
                    else if (current == _encodingChars.Repeat)
                    {
                        _state.CurrentState = State.Repeat;
                        // A new repeat restarts component numbering.
                        _state.SetState(_state.Field, _state.Repeat + 1, 1, 1);
                    }
                    else if (current == _encodingChars.Subcomponent)
                    {
                        _state.CurrentState = State.SubComponent;
                        _state.SetState(_state.Field, _state.Repeat, _state.Component, _state.Subcomponent + 1);
                    }
                    continue;
                }

                /* Escape Character */
                if (current == _encodingChars.Escape)
                {
                    // The message's own escape character from MSH-2 also routes the value through
                    // ParserState.Escape.
                    _state.Escaped = true;
                }
            }
            #endregion
        }

        /// <summary>
        /// Adds the segment found between the start and end positions to the segment list.
        /// </summary>
        private void AddSegment(Dictionary<string, int> segNames, int start, int end)
        {
            // Called with end at the terminator or at _realEnd; clamping keeps end a valid index.
            if (end >= _message.Length)
                end = _message.Length - 1;

            // Length before trimming the end; it bounds the text shown in error messages below.
            var length = end - start + 1;
            // An empty span, such as after a terminator that is the final character, adds no
            // segment.
            if (length < 1)
                return;

            // One leading control character is dropped, such as a line feed after a carriage
            // return terminator.
            if (char.IsControl(_message[start]))
            {
                start++;
                length--;
            }

            // Trims the terminator and any control characters before it; if nothing remains, the
            // check below returns.
            while (char.IsControl(_message[end]))
                end--;

            if (start > end)
                return;

            int segNameLength;
            // segNameLength comes back from HL7Segment.IsSegmentValid and sets how much of the
            // start is taken as the name.
            var isValid = HL7Segment.IsSegmentValid(_message, start, EncodingCharacters, out segNameLength);
            // An invalid segment is recorded as an error but still added with IsValid false, so
            // the Message setter throws while Segments still lists it.
            if (!isValid)
            {
                // The preview shows at most ten characters, bounded by the untrimmed length.
                AddParserError(string.Format("Invalid Segment: '{0}...'", _message.Substring(start, Math.Min(10, length)))
                    , null, start, Math.Min(3, length));
            }

            var segName = _message.Substring(start, Math.Min(segNameLength, length));
            // A valid four-character name is only a warning.
            if (isValid && segName.Length == 4)
            {
                AddParserError(string.Format("Segment '{0}' is not valid according to the HL7 Standard", segName)
                    , null, start, 4, false);
            }

            int segmentRepeat;
            // The first occurrence of a name gets 1; later ones count up from there.
            if (segNames.TryGetValue(segName, out segmentRepeat))
            {
                segmentRepeat++;
                segNames[segName] = segmentRepeat;
            }
            else
            {
                segmentRepeat = 1;
                segNames.Add(segName, segmentRepeat);
            }

            // Length uses the trimmed end, so the stored span excludes terminators.
            Segments.Add(new SegmentLocation(_message, segName, segmentRepeat, start, end - start + 1) { IsValid = isValid });
        }

        /// <summary>
        /// Returns null when the segment or value is missing; see SeekValue for how a broader path
        /// is joined.
        /// </summary>
        public string this[HL7Path path]
        {
            get
            {
                string val;
                SeekValue(path, out val);
                return val;
            }
        }

        /// <summary>
        /// Same lookup as the indexer, also reporting whether the segment or value was found.
        /// </summary>
        public SeekResult TryGet(HL7Path path, out string val)
        {
            return SeekValue(path, out val);
        }

        public IEnumerable<SeekInfo> SeekValues(HL7Path path)
        {
            return SeekValues(path, HL7Path.Empty, null);
        }

        /// <summary>
        /// A SegmentRepeat of 0 walks every occurrence of the segment, and a positive Field with
        /// Repeat -1 walks every repeat of that field. With constraintValues, an occurrence is used
        /// only if its value at constraintPath is in the set. One SeekInfo instance is updated and
        /// yielded each time, so callers must copy what they keep.
        /// </summary>
        public IEnumerable<SeekInfo> SeekValues(HL7Path path, HL7Path constraintPath, HashSet<string> constraintValues)
        {
            SeekInfo ret = new SeekInfo();
            var shouldContinue = path.SegmentRepeat == 0;
            var isRepeatableSegment = path.Field > 0 && path.Repeat == -1;

            ret.SeekResult = SeekResult.Found;
            // HL7Path is a value type (it is used as HL7Path?), so changing curr and
            // constraintPath leaves the caller's paths untouched.
            var curr = path;

            //The limits make sure we don't loop forever.
            for (var segmentRepeats = 1; segmentRepeats < 10000; segmentRepeats++)
            {
                if (shouldContinue && constraintValues != null)
                {
                    // Reads the constraint in the same occurrence; a missing constraint segment
                    // ends the walk, and a value outside the set skips this occurrence.
                    constraintPath.SegmentRepeat = segmentRepeats;
                    string constraintValue;
                    if (SeekValue(constraintPath, out constraintValue) == SeekResult.SegmentNotFound)
                        yield break;

                    if (!constraintValues.Contains(constraintValue))
                        continue;
                }

                for (var repeat = 1; repeat < 10000; repeat++)
                {
                    if (shouldContinue)
                        curr.SegmentRepeat = segmentRepeats;

                    if (isRepeatableSegment)
                        curr.Repeat = repeat;

                    string result;
                    int offset;
                    // SeekValue resets the parser and leaves _state where reading stopped, which
                    // the next lines and the exit test read.
                    ret.SeekResult = SeekValue(curr, out result, out offset);
                    ret.StartOffset = offset;
                    ret.Path = curr;
                    // For PID-3 'A~B' followed by field 4, reading repeat 1 stops on repeat 2 of
                    // field 3, so NextField is 3 and the loop goes on; reading repeat 2 stops on
                    // field 4, which ends it.
                    ret.NextField = _state.Field;
                    ret.Value = result ?? string.Empty;

                    yield return (ret);
                    // Another repeat is tried only if reading stopped inside the same field of the
                    // same segment occurrence.
                    if (!isRepeatableSegment ||
                        _state.Field != curr.Field || _state.SegmentRepeat != curr.SegmentRepeat || _state.Segment != curr.Segment)
                        break;
                }

                // A path naming one occurrence gets a single pass.
                if (!shouldContinue)
                    yield break;

                // Stops at the first occurrence number with no segment.
                if (ret.SeekResult == SeekResult.SegmentNotFound)
                    yield break;
            }
        }
        
        
        /// <summary>
        /// SeekValue and return actual string value at the specified location
        /// </summary>
        public SeekResult SeekValue(HL7Path path, out string value)
        {
            // The offset is discarded.
            return SeekValue(path, out value, out _);
        }

        /// <summary>
        /// SeekValue and return actual string value at the specified location, as well as the offset if desired.
        /// </summary>
        public SeekResult SeekValue(HL7Path path, out string value, out int offset)
        {
            // value stays null and offset 0 when nothing is found.
            value = null;
            StringBuilder val = null;

            offset = 0;

            // Reset clears ParserErrors and _state; ReturnEmptyFields is forced on so empty
            // positions are enumerated and the joined value keeps its delimiters.
            Reset();
            ReturnEmptyFields = true;
            // Seek returns the first matching state plus the live enumerator, which the loop below
            // continues from that point.
            SeekResult ret = Seek(path, out ParserState state, out var enumerator);

            if (state == null)
                return (ret);

            offset = state.Offset;

            // For these paths the first matched value, or the whole segment span, is the answer
            // and nothing is joined.
            if (path.IsValuePath || path.IsSegmentPath)
            {
                value = state.Value; //Use seek value
                return (ret);
            }
            
            // Otherwise a 0 in repeat, component or subcomponent widens the path, and later states
            // of the same field are appended with their delimiters. For a field 'Doe^John&X' with
            // component and subcomponent 0, the result grows 'Doe', 'Doe^John', 'Doe^John&X'.
            string segStr = state.Value;

            var lastComp = state.Component;
            var lastSubcomp = state.Subcomponent;
            var lastRepeat = state.Repeat;

            // repeatCheck and compCheck hold the repeat and component already seen, so counters
            // restart only once per new repeat or component even while empty values are skipped.
            var repeatCheck = 1;
            var compCheck = 1;

            /* Loop through all parser values, stopping when a field exit sequence is found.*/
            while (enumerator.MoveNext())
            {
                //Same seg/field/repeat/num being seeked?
                if (state.Field != path.Field || string.Compare(state.Segment, path.Segment, StringComparison.OrdinalIgnoreCase) != 0 ||
                    state.SegmentRepeat != path.SegmentRepeat)
                {
                    // Leaving the field or the segment occurrence ends the value.
                    break;
                }

                if (lastRepeat != state.Repeat)
                {
                    // A new repeat ends the value when the path names a specific repeat; otherwise
                    // component tracking restarts for it.
                    if (path.Repeat != 0)
                    {
                        break;
                    }

                    if(repeatCheck != state.Repeat)
                    {
                        repeatCheck = state.Repeat;
                        lastComp = 1;
                        lastSubcomp = 1;
                    }
                }
                else if (lastComp != state.Component)
                {
                    // A new component ends the value when the path names a specific component;
                    // otherwise subcomponent tracking restarts.
                    if (path.Component != 0)
                    {
                        break;
                    }

                    if(compCheck != state.Component)
                    {
                        compCheck = state.Component;
                        lastSubcomp = 1;
                    }
                }
                else if(lastSubcomp > state.Subcomponent)
                {
                    if (path.Subcomponent != 0)
                        break;
                }

                var stateVal = state.Value;
                // Empty values add nothing now; the catch-up loops below insert their delimiters
                // when a later non-empty value arrives, so 'A^^C' is rebuilt as 'A', then 'A^^C'.
                if (stateVal.Length == 0)
                    continue;

                /* Handle the repetitions if needed */
                while (lastRepeat < state.Repeat)
                {
                    if (val == null)
                    {
                        val = new StringBuilder();
                        val.Append(segStr);
                    }
                    val.Append(EncodingCharacters.Repeat);
                    lastRepeat++;
                    lastComp = 1;
                    lastSubcomp = 1;

                }

                while (lastComp < state.Component)
                {
                    if (val == null)
                    {
                        val = new StringBuilder();
                        val.Append(segStr);
                    }
                    val.Append(EncodingCharacters.Component);
                    lastComp++;
                    lastSubcomp = 1;
                }

                while (lastSubcomp < state.Subcomponent)
                {
                    if (val == null)
                    {
                        val = new StringBuilder();
                        val.Append(segStr);
                    }
                    val.Append(EncodingCharacters.Subcomponent);
                    lastSubcomp++;
                }
                
                // The builder starts from the first value only once something is appended.
                if (val == null)
                {
                    val = new StringBuilder();
                    val.Append(segStr);
                }
                val.Append(stateVal);
            }

            // With nothing appended, the first value is returned as it was.
            value = val != null ? val.ToString() : segStr; //only use most recent's seek's val.
            return ret;
        }

        /// <summary>
        /// Seek this FIELD/COMPONFIELD/COMPONANT/SUBCOMPONANT.
        /// If there is no field.. 
        /// If there is a FIELD but no component, it 
        /// will return the very first index.
        /// </summary>
        /// <returns>Returns the state.</returns>
        public SeekResult Seek(HL7Path path, out ParserState ret)
        {
            return this.Seek(path, out ret, out _);
        }


        private SeekResult Seek(HL7Path path, out ParserState ret, out IEnumerator<ParserState> enumerator)
        {
            // A null or wildcard segment cannot be looked up and throws.
            switch (path.Segment)
            {
                case null:
                case "*":
                {
                    throw new ArgumentException($"Invalid HL7Path '{path}'");
                }
            }

            ret = null;
            enumerator = null;

            // Matches the name ignoring case and the exact occurrence number; occurrences are
            // numbered from 1, so a SegmentRepeat of 0 finds nothing here.
            var seg = Segments.FirstOrDefault(segLoc => string.Compare(segLoc.SegmentName, path.Segment, StringComparison.OrdinalIgnoreCase) == 0 && (segLoc.SegmentRepeat == path.SegmentRepeat));
            if (seg == null)
            {
                return SeekResult.SegmentNotFound;
            }

            // A whole-segment path returns the raw span without enumerating; Escaped is cleared so
            // Seek takes the text as is.
            if(path.IsSegmentPath)
            {
                ret = _state;
                ret.Escaped = false;
                ret.Seek(seg.StartPosition, seg.Length);
                return SeekResult.Found;
            }

            // The enumerator is handed back so SeekValue can keep reading after the match.
            enumerator = GetInternalEnumerator(seg).GetEnumerator();
            while(enumerator.MoveNext())
            {
                var cur = enumerator.Current;
                // States come in order, so once past the wanted field or repeat, or in another
                // segment, no match can follow.
                if (cur == null || cur.Field > path.Field || (cur.Field == path.Field && path.Repeat != 0 && cur.Repeat > path.Repeat) ||
                    string.Compare(cur.Segment, path.Segment, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    break;
                }

                // A 0 in the path's repeat, component or subcomponent matches any value.
                if (cur.Field == path.Field && (cur.Repeat == path.Repeat || path.Repeat == 0) && (cur.Component == path.Component || path.Component == 0) &&
                    (cur.Subcomponent == path.Subcomponent || path.Subcomponent == 0))
                {
                    ret = cur;
                    return SeekResult.Found;
                }
            }
            // The segment exists but no yielded state matched; when ReturnEmptyFields is false,
            // empty values are never yielded and end up here.
            return SeekResult.NotFound;
            
        }


        /// <summary>
        /// Inefficient; Use GetEnumerator and parse using state objects
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Finds the closing escape character and returns the position just before
        /// the next delimiter after it, or <paramref name="escapeIndex"/> if there is none.
        /// </summary>
        private int EscapePastCharacter(int escapeIndex)
        {
            // Searches up to _realEnd, not the segment end, for the closing EscapeFormatCharacter;
            // after it, the first field, component or subcomponent delimiter or end of segment
            // decides the result, and the repeat delimiter is not among them. With no closing one,
            // only the opening character is skipped.
            for (int i = escapeIndex + 1; i < _realEnd; ++i)
            {
                if (_message[i] != EscapeFormatCharacter)
                    continue;

                for (int j = i + 1; j <= _realEnd; ++j)
                {
                    // Reaching _realEnd counts as an end of segment, so the result is at most
                    // _realEnd - 1.
                    char curC = (j < _realEnd ? _message[j] : _encodingChars.EndOfSegment);

                    if (curC == _encodingChars.Field || curC == _encodingChars.Component ||
                        curC == _encodingChars.Subcomponent || curC == _encodingChars.EndOfSegment)
                        return j - 1;
                }
            }

            return escapeIndex;
        }

        /// <summary>
        /// Walks every segment in Segments order through the same _state; Reset first clears
        /// ParserErrors, and errors found during the walk, such as bad segment names, are added
        /// back.
        /// </summary>
        public IEnumerator<ParserState> GetEnumerator()
        {
            Reset();
            _state.Escaped = false;
            foreach (var segLoc in Segments)
            {
                foreach (var state in GetInternalEnumerator(segLoc))
                {
                    yield return state;
                }
            }

        }

        public void Reset()
        {
            // Returns the shared state to the segment-name position and clears ParserErrors as
            // well.
            _state.SetState(0, 1, 1, 1);
            _parserErrors.Clear(); ;
        }
        #region Private methods

        /// <summary>
        /// Read the field separator and the encoding characters (MSH-1 and MSH-2).
        /// Returns the position just after the field delimiter
        /// that follows the encoding characters.
        /// </summary>
        private int CalculateEncodingCharacters()
        {
            //Make sure we start in the correct location. parserOffset should currently point to the field separator after MSH.
            int parserOffset = _segmentStartPosition + 3;
            // The character right after 'MSH' is the field separator.
            _encodingChars.Field = _message[parserOffset];

            // Each following character up to the next field separator fills component, repeat,
            // escape, subcomponent and truncation in that order; when the separator comes sooner,
            // the rest keep their current values. 'MSH|^~|' sets only component and repeat and
            // returns 7.
            var c = _message[++parserOffset];
            if (c != _encodingChars.Field)
            {
                _encodingChars.Component = c;
                c = _message[++parserOffset];
            }
            if (c != _encodingChars.Field)
            {
                _encodingChars.Repeat = c;
                c = _message[++parserOffset];
            }
            if (c != _encodingChars.Field)
            {
                _encodingChars.Escape = c;
                c = _message[++parserOffset];
            }
            if (c != _encodingChars.Field)
            {
                _encodingChars.Subcomponent = c;
                c = _message[++parserOffset];
            }
            if (c != _encodingChars.Field)
            {
                _encodingChars.TruncationCharacter = c;
                c = _message[++parserOffset];
            }

            // A sixth character after the separator that is still not the separator is recorded as
            // an error.
            if (c != _encodingChars.Field)
                AddParserError(string.Format("Invalid encoding characters found {0}", _message.Substring(_segmentStartPosition, parserOffset))
                    , new HL7Path("MSH-2"), _segmentStartPosition, parserOffset);

            // Returns the index after the separator: 9 for 'MSH|^~\&|'.
            return ++parserOffset;
        }

        #endregion
    }
}
