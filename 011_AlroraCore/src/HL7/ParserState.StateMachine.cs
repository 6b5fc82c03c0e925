/*
 * Holds one position of an HL7Parser walk: segment name and occurrence, field, repeat, component
 * and subcomponent, plus the text and start offset of the value there. The parser keeps one
 * instance, moves it with SetState, then calls Seek to cut the value out of the parser's Message.
 * When Escaped is set, Seek passes the span through Escape, which rewrites only values that begin
 * with the message's escape character. Counts such as Repeats and Components split the current
 * Value on the parser's delimiters.
 */
using System;
using System.Linq;
using System.Text;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// A class that contains the discrete 'state' of values at a given point during the parsing operation.
    /// </summary>
    public partial class ParserState
    {
        private static readonly ParserState _default = new ParserState();

        #region State

        public State CurrentState { get { return _currentState; } internal set { _currentState = value; } }
        private State _currentState;
        private string _value;

        /// <summary>
        /// Never null: an unset value reads as an empty string.
        /// </summary>
        public string Value { get { return _value == null ? string.Empty : _value; } private set { _value = value; } }
        public bool Escaped { get; set; }
        public string Segment { get; set; }
        public int SegmentRepeat { get; set; }
        public int Field { get; private set; }
        /// <summary>
        /// Number of repeat delimiters in Value, e.g. 1 for 'A~B'; 0 before any value is loaded.
        /// </summary>
        public int Repeats { get { return _value == null? 0 : Value.Split(_parser.EncodingCharacters.Repeat).Length - 1; } }
        /// <summary>
        /// Repeat, Component and Subcomponent are clamped to at least 1, so a 0 passed to SetState
        /// still reads as 1.
        /// </summary>
        public int Repeat { get { return _repeat; } private set { _repeat = value < 1 ? 1 : value; } }
        public int Components { get { return _value == null? 0 : Value.Split(_parser.EncodingCharacters.Component).Length - 1; } }
        public int Component { get { return _component; } private set { _component = value < 1 ? 1 : value; } }
        public int SubcomponentCount { get { return _value == null ? 0 : Value.Split(_parser.EncodingCharacters.Subcomponent).Length - 1; } }
        public int Subcomponent { get { return _subcomponent; } private set { _subcomponent = value < 1 ? 1 : value; } }
        /// <summary>
        /// Start index of Value in the parser's Message.
        /// </summary>
        public int Offset { get; private set; }
        #endregion

        public enum Delim : int
        {
            Field = 124     /* Field Separator character */
            , Escape = 92   /* Escape character */
            , Component = 94 /* ^ */
            , Repeat = 126 /* ~ */
            , Subcomponent = 38 /* & */
        }

        #region States

        /// <summary>
        /// Set explicitly the values of the state machine.
        /// </summary>
        internal void SetState(int field, int repeat, int component, int subcomponent)
        {
            // Moving the position drops the previous value, so Value reads empty until Seek loads
            // one.
            Field = field;
            Repeat = repeat;
            Component = component;
            Subcomponent = subcomponent;
            _value = null;
        }

        internal void SetState(int field)
        {
            SetState(field, 1, 1, 1);
        }

        #endregion

        #region Private Methods

        //Segment name is needed at this point.
        /// <summary>
        /// Set the current value being parsed by the parser based on the start point and
        /// length of the position in the message.
        /// </summary>
        internal void Seek(int start, int length)
        {
            Offset = start;
            // Escaped values go through Escape; others are the raw substring.
            Value = Escaped ? Escape(_parser.Message, start, length) : _parser.Message.Substring(start, length);
        }

       private string Escape(string message, int start, int length)
        {
            // Marker character that Escape appends in place of the first non-escape character
            // after the opening escape characters.
            char EscapeStart = '\xfb';
            // An empty message or negative start yields an empty value.
            if (string.IsNullOrEmpty(message) || start < 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            var eChars = _parser.EncodingCharacters;
            bool foundStart = false, isEnd = false, foundEnd = false;

            var i = start;
            char c = '\0', lastChar = '\0';

            // end is exclusive; the do-while reads message[start] once even for a zero length.
            var end = start + length;

            do
            {
                lastChar = c;
                c = message[i];

                if (!foundStart)
                {
                    // Only a value beginning with the escape character is rewritten; any other
                    // value is returned unchanged.
                    if (c == eChars.Escape)
                    {
                        foundStart = true;
                        continue;
                    }
                    return message.Substring(start, length);
                }
                else if (!foundEnd)
                {
                    // Inside the opening run each escape character is copied; the first other
                    // character ends the run, is replaced by EscapeStart and is not copied.
                    if (!isEnd)
                    {
                        if (c != eChars.Escape)
                        {
                            sb.Append(EscapeStart);
                            isEnd = true;
                            continue;
                        }
                        sb.Append(eChars.Escape);
                        continue;
                    }
                    else
                    {
                        // After that, another escape character returns to the opening-run
                        // handling; any other character ends this handling and is copied below
                        // like the rest.
                        if (c == eChars.Escape)
                        {
                            isEnd = false;
                            continue;
                        }
                        foundEnd = true;
                    }
                }

                // Do Parse
                switch (c)
                {
                    // A '.' right after an escape character, in the input or in the output so far,
                    // is kept; any other '.' is written as the escape character.
                    case '.':
                        {
                            if (Escaped && sb.Length > 0 && sb[sb.Length - 1] == eChars.Escape)
                            {
                                sb.Append('.');
                                continue;
                            }
                            else if(lastChar == eChars.Escape)
                            {
                                sb.Append('.');
                                continue;
                            }
                            sb.Append(eChars.Escape);
                            continue;
                        }
                    default:
                        {
                            sb.Append(c);
                            break;
                        }
                }
            } while (++i < end);
            return sb.ToString();
        }

        #endregion

        #region Ctor and DTOR

        /// <summary>
        /// Bind a parser to this state.
        /// </summary>
        internal ParserState(HL7Parser parser)
        {
            // Binds the state to the parser whose Message and EncodingCharacters Seek, Escape and
            // the count properties read.
            _parser = parser;
            SetState(0, 1, 1, 1);
        }

        /// <summary>
        /// Create a default state object.
        /// </summary>
        internal ParserState()
        {
            // Leaves the state unbound to any parser.
            _parser = null;
            SetState(0, 1, 1, 1);
        }

        /// <summary>
        /// Unlike SetState, keeps the position and only empties the value.
        /// </summary>
        internal void ClearValue()
        {
            Value = string.Empty;
        }

        #endregion
    }
}
