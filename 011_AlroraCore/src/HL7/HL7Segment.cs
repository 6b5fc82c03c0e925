using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// An HL7 segment
    /// </summary>
    public class HL7Segment
    {
        private readonly HL7FieldCollection fields;
        private HL7Parser parser;
        private HL7Message message;
        private readonly HL7Parser.SegmentLocation location;
        private string segmentName;
        private bool isParsed;
        private bool isMsh;
        private bool isParsing;
        private bool isDirty;
        private bool belongsToMessage;
        private int repeat;

        /// <summary>
        /// Create a new segment.
        /// </summary>
        /// <param name="segmentName">The segment name.  This can consist of 3 letters or numbers, or "Z" followed by 3 more letters or numbers</param>
        public HL7Segment(string segmentName) : this(new HL7Parser.SegmentLocation("", segmentName, 0, -1, -1))
        {
            // The location built above carries an empty message string and nothing to parse.
            // Marking it parsed keeps EnsureParsed from reading it.
            isParsed = true;
        }

        /// <summary>
        /// Create a new segment from the specified location, which must be in parser state
        /// </summary>
        internal HL7Segment(HL7Parser.SegmentLocation location) : this(null, location)
        {
        }

        /// <summary>
        /// Construct a new segment
        /// </summary>
        internal HL7Segment(HL7Message message, HL7Parser.SegmentLocation location)
        {
            fields = new HL7FieldCollection(this);
            this.location = location;

            // segmentName starts as null, so the name from the location is always validated here,
            // and an illegal name throws during construction. GetNameNode uses fields directly, so
            // no parse is triggered.
            SetSegmentName(location.SegmentName, false);
            Message = message;
            Repeat = 1;
        }

        /// <summary>
        /// True if this segment belongs to an hl7message
        /// </summary>
        public bool BelongsToMessage
        {
            get { return belongsToMessage; }
            internal set { belongsToMessage = value; }
        }

        internal bool IsParsed
        {
            get { return isParsed; }
        }

        internal HL7Parser.SegmentLocation Location
        {
            get { return location; }
        }

        public bool IsMsh
        {
            get { return isMsh; }
            internal set { isMsh = value; }
        }

        /// <summary>
        /// The fields of the segment
        /// </summary>
        public HL7FieldCollection Fields
        {
            get
            {
                EnsureParsed();
                return fields;
            }
        }

        /// <summary>
        /// Copy the contents of this segment to another
        /// </summary>
        public void CopyTo(HL7Segment segment)
        {
            EnsureParsed();
            segment.Fields.Clear();

            HL7Field f;
            HL7Repeat rep;
            HL7Component comp;
            HL7Subcomponent sub;

            foreach (HL7Field field in fields)
            {
                f = new HL7Field();
                segment.Fields.Add(f);
                foreach (HL7Repeat repeat in field.Repeats)
                {
                    rep = new HL7Repeat();
                    f.Repeats.Add(rep);
                    foreach (HL7Component component in repeat.Components)
                    {
                        comp = new HL7Component();
                        rep.Components.Add(comp);
                        foreach (HL7Subcomponent subcomponent in component.Subcomponents)
                        {
                            sub = new HL7Subcomponent();
                            sub.SetValue(subcomponent.Value, subcomponent.EscapedValue, false);
                            comp.Subcomponents.Add(sub);
                        }
                    }
                }
            }
            // The target must be dirty so that Get renders it from its nodes. A clean target would
            // still emit the slice of its own original location text.
            segment.IsDirty = true;
        }

        /// <summary>
        /// Create a copy of this segment
        /// </summary>
        public HL7Segment Clone()
        {
            return Clone((EncodingCharacters)null);
        }

        /// <summary>
        /// Create a clone of this segment with the specified encoding characters
        /// </summary>
        internal HL7Segment Clone(EncodingCharacters encoding)
        {
            //A cloned segment copies the values when this segment is already parsed
            //or the encoding differs, otherwise it is parsed from the same location
            if (encoding == null && Message != null)
                encoding = Message.EncodingCharacters;

            // The clone shares this location and has no message. Until it is parsed, it reads the
            // same source text through its own parser.
            HL7Segment s = new HL7Segment(location)
            {
                IsMsh = IsMsh,
                segmentName = segmentName
            };
            // Values are copied when this segment is already parsed, since its nodes may differ
            // from the source text. They are also copied when the message encoding differs from
            // the requested one or from that of its Parser. Otherwise the clone reparses the shared
            // location lazily.
            if (isParsed
                ||
                (Message != null
                &&
                (!Message.EncodingCharacters.Equals(encoding)
                ||
                !Message.EncodingCharacters.Equals(Message.Parser.EncodingCharacters))))
            {
                // isParsed must be set before CopyTo. Otherwise its Fields.Clear on the clone
                // would first parse the shared location, only for that content to be thrown away.
                s.isParsed = true;
                CopyTo(s);
            }

            return s;
        }

        /// <summary>
        /// The message to which the segment belongs
        /// </summary>
        public HL7Message Message
        {
            get { return message; }
            internal set { message = value; }
        }

        internal HL7Parser Parser
        {
            get
            {
                // The parser is created on first use. A standalone segment gets its own parser
                // that returns empty fields. A segment in a message uses the message's ParserReturnEmptyFields.
                if (parser == null)
                {
                    if (message == null)
                    {
                        HL7Parser newParser = new HL7Parser();
                        newParser.ReturnEmptyFields = true;
                        parser = newParser;
                    }
                    else
                        parser = message.ParserReturnEmptyFields;
                }
                return parser;
            }
        }

        /// <summary>Check if the given characters are a valid segment in the given string</summary>
        public static bool IsSegmentValid(string segment, int offset, EncodingCharacters encoding, out int size)
        {
            size = 3;
            if (offset + 3 > segment.Length)
                return false;
            int index = offset;
            if (!char.IsLetter(segment[index]) || !char.IsLetterOrDigit(segment[++index]) || !char.IsLetterOrDigit(segment[++index]))
                return false;
            // A three-character name that ends the string is valid.
            if (++index >= segment.Length)
                return true;
            char ch = segment[index];
            if (ch == encoding.Field || ch == encoding.EndOfSegment)
                return true;
            // A fourth name character is allowed only when the name starts with 'Z'. For example,
            // "PID|" gives size 3, "ZPDA|" gives size 4, and "PIDA|" is rejected.
            if (char.IsLetterOrDigit(ch) && segment[offset] == 'Z')
            {
                if (++index >= segment.Length || (ch = segment[index]) == encoding.Field)
                {
                    size = 4;
                    return true;
                }
            }
            // A 'Z' name whose fifth character ends the segment is also four characters long.
            if (ch == encoding.EndOfSegment)
            {
                size = 4;
                return true;
            }
            return false;
        }

        /// <summary>Check if the given string is a valid segment name</summary>
        public static bool IsSegmentValid(string name)
        {
            if (name == null)
                return false;
            // Three-character names may start with any letter. Four-character names must start
            // with 'Z', so "ZPID" is valid and "APID" is not.
            if (name.Length == 3 && char.IsLetter(name[0]) && char.IsLetterOrDigit(name[1]) && char.IsLetterOrDigit(name[2]))
                return true;
            if (name.Length != 4 || name[0] != 'Z')
                return false;
            return char.IsLetter(name[1]) && char.IsLetterOrDigit(name[2]) && char.IsLetterOrDigit(name[3]);
        }

        /// <summary>Validates the name and throws if it is incorrect</summary>
        /// <param name="name">The name to validate</param>
        public static void ValidateSegmentName(string name)
        {
            if (!IsSegmentValid(name))
                throw new ArgumentException(string.Format("Illegal segment '{0}'", name), nameof(name));
        }

        /// <summary>
        /// Return the path to this segment
        /// </summary>
        public HL7Path Path
        {
            get
            {
                return new HL7Path(this.SegmentName, this.Repeat, 0, 1, 1, 1);
            }
        }

        /// <summary>The name of the segment</summary>
        public string SegmentName
        {
            get
            {
                return this.segmentName;
            }
            set
            {
                this.SetSegmentName(value, true);
            }
        }

        /// <summary>Sets the name of the segment</summary>
        internal void SetSegmentName(string value, bool change)
        {
            if (value != this.segmentName)
            {
                ValidateSegmentName(value);
                segmentName = value;
                // Only these header segments carry delimiters in fields 1 and 2. Renaming a
                // segment to or from one of them changes how Get and SetEncodingCharacters treat
                // it.
                isMsh = segmentName == "MSH" || segmentName == "BHS" || segmentName == "FHS";
                HL7Subcomponent subcomponent = this.GetNameNode();
                subcomponent.SetValue(value, value, change);
            }
        }

        private HL7Subcomponent GetNameNode()
        {
            // The name is held at field 0, in the first repeat, component and subcomponent. The
            // indexers cannot reach it because they reject field 0.
            return this.fields.GetOrCreate(0, true, false).Repeats.GetOrCreate(1, true, false).Components.GetOrCreate(1, true, false).Subcomponents.GetOrCreate(1, true, false);
        }

        public int Repeat
        {
            get
            {
                return this.repeat;
            }
            internal set
            {
                this.repeat = value;
            }
        }

        public IEnumerable<HL7Subcomponent> AllNodes
        {
            get
            {
                // EnsureParsed runs at the first MoveNext, not when the property is read, because
                // this getter is an iterator. The name node at field 0 is included.
                EnsureParsed();
                foreach (HL7Field field in fields)
                {
                    // Field slots can be null and are skipped.
                    if (field == null)
                        continue;
                    foreach (HL7Repeat repeat in field.Repeats)
                    {
                        foreach (HL7Component component in repeat.Components)
                        {
                            foreach (HL7Subcomponent subcomponent in component.Subcomponents)
                                yield return subcomponent;
                        }
                    }
                }
            }
        }

        /// <summary>Returns the value of the field</summary>
        /// <param name="field">The field index</param>
        public string this[int field]
        {
            get
            {
                // All indexers are 1-based. A negative field, which addresses the whole segment,
                // is reachable only through the internal GetValue and SetValue.
                ValidateIndexes(field, 1, 1, 1);
                return this.GetValue(field, 0, 0, 0);
            }
            set
            {
                ValidateIndexes(field, 1, 1, 1);
                SetValue(field, 0, 0, 0, -1, value);
            }
        }

        /// <summary>Returns the value of the field</summary>
        /// <param name="field">The field index</param>
        /// <param name="repeat">The repeat index</param>
        public string this[int field, int repeat]
        {
            get
            {
                ValidateIndexes(field, repeat, 1, 1);
                return this.GetValue(field, repeat, 0, 0);
            }
            set
            {
                ValidateIndexes(field, repeat, 1, 1);
                SetValue(field, repeat, 0, 0, -1, value);
            }
        }

        /// <summary>Returns the value of the field</summary>
        /// <param name="field">The field index</param>
        /// <param name="repeat">The repeat index</param>
        /// <param name="component">The component index</param>
        public string this[int field, int repeat, int component]
        {
            get
            {
                ValidateIndexes(field, repeat, component, 1);
                return this.GetValue(field, repeat, component, 0);
            }
            set
            {
                ValidateIndexes(field, repeat, component, 1);
                SetValue(field, repeat, component, 0, -1, value);
            }
        }

        /// <summary>Returns the value of the field</summary>
        /// <param name="field">The field index</param>
        /// <param name="repeat">The repeat index</param>
        /// <param name="component">The component index</param>
        /// <param name="subcomponent">The subcomponent index</param>
        public string this[int field, int repeat, int component, int subcomponent]
        {
            get
            {
                ValidateIndexes(field, repeat, component, subcomponent);
                return this.GetValue(field, repeat, component, subcomponent);
            }
            set
            {
                ValidateIndexes(field, repeat, component, subcomponent);
                this.SetValue(field, repeat, component, subcomponent, value);
            }
        }

        /// <summary>
        /// Return the segment immediately following this segment, or null if at the end
        /// </summary>
        public HL7Segment Next
        {
            get
            {
                HL7Message message = Message;
                if (message == null)
                    return null;
                // IndexOf makes Next and Previous linear in the message's segment count.
                int index = Message.Segments.IndexOf(this);
                if (index < 0)
                    throw new Exception("Segment does not belong to a message");
                if (++index >= Message.Segments.Count)
                    return null;
                return Message.Segments[index];
            }
        }

        /// <summary>
        /// Return the segment immediately preceeding this segment, or null
        /// if at the start
        /// </summary>
        public HL7Segment Previous
        {
            get
            {
                HL7Message message = Message;
                if (message == null)
                    return null;
                int index = Message.Segments.IndexOf(this);
                if (index < 0)
                    throw new Exception("Segment does not belong to a message");
                if (--index < 0)
                    return null;
                return Message.Segments[index];
            }
        }

        /// <summary>
        /// Get the segment with the specified segment name relative to this segment
        /// </summary>
        public HL7Segment GetRelative(string segment, int index)
        {
            ValidateSegmentName(segment);
            // The sign of index gives the direction and its size counts matching segments. For
            // example, -1 is the nearest earlier segment with that name, and 2 is the second later
            // one.
            if (index == 0)
                throw new ArgumentException("index must a non zero integer", "index");
            if (this.Message == null)
                throw new Exception(string.Format("Segment '{0}' is not currently assigned to a message", segment));
            int position = this.Message.Segments.IndexOf(this);
            if (position < 0)
                throw new Exception(string.Format("Segment '{0}' is not part of message '{1}'", segment, Message));
            if (index < 0)
            {
                while (--position >= 0)
                {
                    HL7Segment hl7Segment = Message.Segments[position];
                    if (hl7Segment.SegmentName == segment)
                        ++index;
                    if (index == 0)
                        return hl7Segment;
                }
                return null;
            }
            while (++position < Message.Segments.Count)
            {
                HL7Segment laterSegment = Message.Segments[position];
                if (laterSegment.SegmentName == segment)
                    --index;
                if (index == 0)
                    return laterSegment;
            }
            return null;
        }

        /// <summary>
        /// Wraps this segment as a concrete segment
        /// </summary>
        public T GetRelative<T>(int index) where T : BaseSegment, new()
        {
            // The new T is used to read its SegmentName and is returned only when a match exists.
            // Otherwise the result is null.
            T obj = new T();
            HL7Segment relative = this.GetRelative(obj.SegmentName, index);
            if (relative != null)
            {
                obj.Segment = relative;
                return obj;
            }
            return default(T);
        }

        /// <summary>
        /// Wraps this segment as a concrete segment
        /// </summary>
        public T Cast<T>() where T : BaseSegment, new()
        {
            T obj = new T();
            obj.Segment = this;
            return obj;
        }

        public string Get()
        {
            return this.ToString();
        }

        public void Set(string segment)
        {
            // isParsed is set before the loop because GetOrCreate calls EnsureParsed. Without
            // this, the first GetOrCreate would parse the old location text back into the fields
            // just cleared.
            this.isParsed = true;
            this.fields.Clear();
            // The input is always parsed with the default delimiters, whatever the message uses.
            foreach (ParserState parserState in this.Parser.ParseSegment(EncodingCharacters.Default, segment))
            {
                if (!this.Parser.ReturnEmptyFields && string.IsNullOrEmpty(parserState.Value))
                    continue;
                HL7Field field = this.GetOrCreate(parserState.Field, true);
                HL7Subcomponent innerValueNode = field.GetOrCreate(parserState.Repeat, parserState.Component, parserState.Subcomponent, true);
                // When the message uses other delimiters and the decoded value contains them, the
                // value is re-escaped with the message's characters. This keeps rendering with the
                // message encoding consistent.
                if (Message != null && !Message.EncodingCharacters.Equals(EncodingCharacters.Default) && Message.EncodingCharacters.RequiresEscaping(parserState.DecodedValue))
                    innerValueNode.SetValue(parserState.DecodedValue, this.Message.EncodingCharacters.EscapeValue(parserState.DecodedValue), false);
                else
                    innerValueNode.SetValue(parserState.DecodedValue, parserState.Value, false);
            }
            this.IsDirty = true;
        }

        internal string GetValue(int field, int repeat, int component, int subcomponent)
        {
            // A negative field returns the whole rendered segment.
            if (field < 0)
                return this.Get();
            // create is false, so reading never adds fields. A missing field reads as an empty
            // string.
            HL7Field hl7Field = this.GetOrCreate(field, false);
            if (hl7Field != null)
                return hl7Field.ReadValue(repeat, component, subcomponent);
            return string.Empty;
        }

        /// <summary>Appends and unescaped string to the string builder</summary>
        /// <param name="builder">The string builder to append to</param>
        /// <param name="encoding">Specifies the values that should be returned.
        /// 
        /// If this encoding is different to the encoding that was used to create the values
        /// they will be converted to the new encoding.
        /// 
        /// If the encoding characters are different to the default HL7 ones, then the values
        /// will be returned unescaped, which means that the delimiters will not be present in the
        /// resulting string.
        /// 
        /// The navigation characters are not used to render the string, because they are used
        /// to look up values - not create a rendered segment.
        /// </param>
        public void Get(StringBuilder builder, EncodingCharacters encoding)
        {
            // A standalone segment always ends with a field separator before the terminator.
            bool terminateWithField = this.Message != null ? this.Message.FieldTerminateSegments : true;
            // Values are re-escaped only when the target encoding differs from the message's. A
            // segment without a message always uses the stored escaped text.
            bool unescapeValues = Message != null && !Message.EncodingCharacters.Equals(encoding);
            // Fast path: the original source slice is copied verbatim. This is correct only while
            // nothing has been edited and the output delimiters match the message's.
            if (!unescapeValues && !this.isDirty && this.Location.StartPosition >= 0 && this.Location.Length >= 0)
            {
                builder.Append(this.Location.Message, this.Location.StartPosition, this.Location.Length);
            }
            else
            {
                builder.Append(SegmentName);
                int firstField;
                // Header segments hold their delimiters in fields 1 and 2. MSH_01 and MSH_02 are
                // written raw straight after the name, and output resumes at field 3, so the
                // delimiters are never escaped.
                if (IsMsh)
                {
                    firstField = 3;
                    builder.Append(encoding.MSH_01);
                    builder.Append(encoding.MSH_02);
                }
                else
                    firstField = 1;
                // This starts past field 0 because the name was already appended. The loop goes
                // through Fields, which triggers parsing.
                for (int fieldIndex = firstField; fieldIndex < this.Fields.Count; ++fieldIndex)
                {
                    builder.Append(encoding.Field);
                    HL7Field hl7Field = this.Fields[fieldIndex];
                    int repeatCount = 0;
                    foreach (HL7Repeat repeat in hl7Field.Repeats)
                    {
                        // Separators go only between siblings, never before the first one.
                        if (++repeatCount > 1)
                            builder.Append(encoding.Repeat);
                        int componentCount = 0;
                        foreach (HL7Component component in repeat.Components)
                        {
                            if (++componentCount > 1)
                                builder.Append(encoding.Component);
                            int subcomponentCount = 0;
                            foreach (HL7Subcomponent subcomponent in component.Subcomponents)
                            {
                                if (++subcomponentCount > 1)
                                    builder.Append(encoding.Subcomponent);
                                builder.Append(unescapeValues ? encoding.EscapeValue(subcomponent.Value) : subcomponent.EscapedValue);
                            }
                        }
                    }
                }
            }
            // For example, "PID|1" becomes "PID|1|" followed by the terminator, but a segment
            // already ending in '|' gets no second one.
            if (terminateWithField && builder[builder.Length - 1] != encoding.Field)
                builder.Append(encoding.Field);
            builder.Append(encoding.EndOfSegment);
        }

        public string Get(EncodingCharacters encoding)
        {
            // A null encoding means the default HL7 delimiters.
            if (encoding == null)
                encoding = EncodingCharacters.Default;
            StringBuilder builder = new StringBuilder();
            this.Get(builder, encoding);
            return builder.ToString();
        }

        public override string ToString()
        {
            return this.Get(EncodingCharacters.Default);
        }

        private static void ValidateIndexes(int field, int repeat, int component, int subcomponent)
        {
            // Every level is 1-based, and zero or negative throws before anything is read or
            // created.
            if (field <= 0)
                throw new ArgumentException(string.Format("'{0}' is an invalid field value. It must be greater than 0", field), nameof(field));
            if (repeat <= 0)
                throw new ArgumentException(string.Format("'{0}' is an invalid repeat value. It must be greater than 0", repeat), nameof(repeat));
            if (component <= 0)
                throw new ArgumentException(string.Format("'{0}' is an invalid component value. It must be greater than 0", component), nameof(component));
            if (subcomponent <= 0)
                throw new ArgumentException(string.Format("'{0}' is an invalid subcomponent value. It must be greater than 0", subcomponent), nameof(subcomponent));
        }

        /// <summary>Sets the value of a specified field, repeat, component and subcomponent index. This field won't be escaped
        /// because it would probably never be used by users</summary>
        internal void SetValue(int field, int repeat, int component, int subcomponent, string value)
        {
            this.SetValue(field, repeat, component, subcomponent, -1, value);
        }

        internal void SetValue(int field, int repeat, int component, int subcomponent, int rptIndex, string value)
        {
            // A negative field replaces the whole segment by reparsing value.
            if (field < 0)
            {
                this.Set(value);
                return;
            }
            EnsureParsed();
            HL7Field hl7Field = this.GetOrCreate(field, true);
            if (hl7Field != null)
                hl7Field.WriteValue(repeat, component, subcomponent, value);
        }

        /// <summary>Gets or creates a field</summary>
        public HL7Field GetOrCreate(int field, bool create)
        {
            this.EnsureParsed();
            // Zero is accepted here and addresses the name node.
            if (field < 0)
                throw new ArgumentException("field cannot be less than 0");
            return this.fields.GetOrCreate(field, create);
        }

        internal void SetEncodingCharacters(EncodingCharacters encoding)
        {
            // Only header segments carry delimiters, so this does nothing for other segments.
            if (!IsMsh)
                return;
            HL7Field hl7Field = this.GetOrCreate(1, true);
            HL7Subcomponent node = hl7Field.GetOrCreate(1, 1, 1, true);
            // Value and escaped value are the same, so the delimiter is stored verbatim and never
            // escaped.
            node.SetValue(encoding.MSH_01, encoding.MSH_01, false);
            hl7Field = GetOrCreate(2, true);
            node = hl7Field.GetOrCreate(1, 1, 1, true);
            node.SetValue(encoding.MSH_02, encoding.MSH_02, false);
        }

        /// <summary>
        /// This appends to fields without clearing them or setting isParsed. It expects states
        /// ordered by field, then repeat, then component, because a change in index starts a new
        /// node.
        /// </summary>
        internal void ParseFields()
        {
            HL7Field hl7Field = null;
            HL7Repeat hl7Repeat = null;
            HL7Component hl7Component = null;
            HL7Parser parser = Message == null ? this.Parser : Message.Parser;
            foreach (ParserState state in parser.GetInternalEnumerator(this.location))
            {
                // Each new field or repeat starts with its first component already created.
                if (hl7Field == null || state.Field != hl7Field.Index)
                {
                    hl7Field = new HL7Field();
                    this.fields.Add(hl7Field);
                    hl7Field.Offset = state.Offset;
                    hl7Repeat = new HL7Repeat();
                    hl7Field.Repeats.Add(hl7Repeat);
                    hl7Component = new HL7Component();
                    hl7Repeat.Components.Add(hl7Component);
                }
                else if (hl7Repeat.Index != state.Repeat)
                {
                    hl7Repeat = new HL7Repeat();
                    hl7Field.Repeats.Add(hl7Repeat);
                    hl7Component = new HL7Component();
                    hl7Repeat.Components.Add(hl7Component);
                }
                else if (hl7Component.Index != state.Component)
                {
                    hl7Component = new HL7Component();
                    hl7Repeat.Components.Add(hl7Component);
                }
                HL7Subcomponent hl7Subcomponent = new HL7Subcomponent();
                hl7Component.Subcomponents.Add(hl7Subcomponent);
                hl7Subcomponent.SetValue(state.DecodedValue, state.Value, false);
                hl7Subcomponent.Offset = state.Offset;
            }
        }

        /// <summary>
        /// If this message is not explicitly parsed, then make it explicit
        /// </summary>
        internal void EnsureParsed()
        {
            if (isParsed)
                return;
            try
            {
                // isParsed is set first so that any re-entry during the loop returns at once
                // instead of recursing into another parse.
                isParsed = true;
                // While isParsing is true the IsDirty setter does nothing, so loading the source
                // text never marks the segment or message as changed.
                isParsing = true;
                HL7Field field = null;
                HL7Parser parser = Message != null ? Message.Parser : Parser;
                foreach (ParserState state in parser.GetInternalEnumerator(location))
                {
                    if (field == null || state.Field != field.Index)
                    {
                        field = fields.GetOrCreate(state.Field, true, false);
                        field.Offset = state.Offset;
                    }
                    // An empty value is stored only when the parser returns empty fields or when
                    // it is past the first repeat, component or subcomponent. For example, an
                    // empty first component of a field is skipped, but an empty second component
                    // is kept.
                    if (parser.ReturnEmptyFields || !string.IsNullOrEmpty(state.Value) || state.Component > 1 || state.Subcomponent > 1 || state.Repeat > 1)
                    {
                        HL7Subcomponent node = field.GetOrCreate(state.Repeat, state.Component, state.Subcomponent, true, false);
                        node.SetValue(state.DecodedValue, state.Value, false);
                        node.Offset = state.Offset;
                    }
                }
            }
            finally
            {
                // isParsing is reset even when parsing throws, so later edits can still mark the
                // segment dirty.
                isParsing = false;
            }
        }

        /// <summary>
        /// True if the user has changed the value
        /// </summary>
        public bool IsDirty
        {
            get { return isDirty; }
            internal set
            {
                // Changes made while parsing are ignored.
                if (isParsing)
                    return;
                isDirty = value;
                // Only true is passed on to the message, so clearing a segment's flag never clears
                // the message's.
                if (isDirty && Message != null)
                    Message.IsDirty = value;
            }
        }
    }
}
