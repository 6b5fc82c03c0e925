namespace Alrora.Core.HL7
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Text;

	/// <summary>
	/// A single HL7 message
	/// </summary>
	/// <remarks>
	/// 
	/// This is the unit of transaction within an HL7 communication.
	/// 
	/// </remarks>
	[Serializable]
	public class HL7Message : ISerializable, IPathResolver, ICloneable
	{
		private readonly HL7Parser parser;

		/// <summary>
		/// This parser is configured to return segments with empty fields.  All necessary for 
		/// constructing screen representations.
		/// </summary>
		private HL7Parser parserReturnEmptyFields;

		private readonly HL7SegmentCollection segments;
		private EncodingCharacters encodingCharacters;
		private MSH msh;
		private string cachedMessage;
		private string originalMessage;
		private bool fieldTerminateSegments;

		/// <summary>
		/// Gets or sets the original message.
		/// </summary>
		/// <value>The original message.</value>
		public string OriginalMessage
		{
			get
			{
				return originalMessage;
			}

			private set
			{
				originalMessage = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="HL7Message"/> is dirty.
		/// </summary>
		/// <value><c>true</c> if dirty; otherwise, <c>false</c>.</value>
		public bool IsDirty
		{
			get
			{
				// Dirty means no serialized text is cached; setting false has no effect, and only
				// a parse or ToString fills the cache again.
				return cachedMessage == null;
			}

			set
			{
				if (value)
				{
					cachedMessage = null;
				}
			}
		}

		/// <summary>
		/// Gets a segment collection
		/// </summary>
		public HL7SegmentCollection Segments => segments;

		/// <summary>
		/// Gets or sets the encoding characters for this message
		/// </summary>
		/// <remarks>
		/// 
		/// HL7 allows for reconfiguring the delimiters for fields, components, subcomponents, repeats
		/// and escape characters per message.  
		/// 
		/// </remarks>
		public EncodingCharacters EncodingCharacters
		{
			get
			{
				if (encodingCharacters == null)
				{
					encodingCharacters = this.parser.EncodingCharacters;
				}

				return encodingCharacters;
			}

			set
			{
				// Setting an equal delimiter set returns early and skips the costly re-escape of
				// every node.
				if (this.EncodingCharacters.Equals(value))
				{
					return;
				}

				// The new set is stored before the nodes are re-escaped, so RecalculateSegment and
				// the MSH update below see the new delimiters.
				encodingCharacters = value;

				foreach (var seg in this.segments)
				{
					seg.EnsureParsed();

					foreach (HL7Subcomponent sc in seg.AllNodes)
					{
						// Values that contain any of the new delimiter characters are escaped with
						// the new set, so they are not split when the message is written out.
						if (value.RequiresEscaping(sc.Value))
						{
							sc.InternalSetSubcomponent(sc.Value, value.EscapeValue(sc.Value), false);
						}
					}

					if (seg.IsMsh)
					{
						seg.SetEncodingCharacters(value);
					}

					// Marking each segment dirty makes the next serialization rebuild it with the
					// new delimiters.
					seg.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets the parser.
		/// </summary>
		/// <value>The parser.</value>
		internal HL7Parser Parser => this.parser;

        /// <summary>
        /// Gets the parser reconfigured to return segments with empty fields.
        /// </summary>
        /// <value>The parser.</value>
        internal HL7Parser ParserReturnEmptyFields
		{
			get
			{
				// Created on first use and kept separately from the main parser, so changing
				// ParseAllNodes does not affect it.
				return parserReturnEmptyFields ?? (parserReturnEmptyFields = new HL7Parser() { ReturnEmptyFields = true });
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HL7Message"/> class.
		/// </summary>
		public HL7Message(string data)
		{
			this.parser = new HL7Parser { ReturnEmptyFields = true };
			this.segments = new HL7SegmentCollection(this);

			if (!string.IsNullOrEmpty(data))
			{
				this.RawMessage = data;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HL7Message"/> class.
		/// </summary>
		public HL7Message()
			: this("MSH|^~\\&|\r")
		{
		}

		/// <summary>
		/// Creates the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <returns>A new <see cref="HL7Message"/> object.</returns>
		public static HL7Message Create(string data)
		{
			HL7Message message = new HL7Message("");

			if (!string.IsNullOrEmpty(data))
			{
				message.SetValueAndParseData(data);
			}

			return message;
		}

	    /// <summary>
	    /// Gets or sets a value indicating whether the parser should return segments with empty fields.
	    /// </summary>
	    /// <value><c>true</c> if [parse all nodes]; otherwise, <c>false</c>.</value>
	    public bool ParseAllNodes
	    {
		    get
		    {
			    return this.parser.ReturnEmptyFields;
		    }

		    set
		    {
			    this.parser.ReturnEmptyFields = value;
		    }
	    }

	    /// <summary>
		/// Initializes a new instance of the <see cref="HL7Message"/> class.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <param name="context">The context.</param>
		private HL7Message(SerializationInfo info, StreamingContext context)
		{
			this.parser = new HL7Parser { ReturnEmptyFields = true };
			this.segments = new HL7SegmentCollection(this);

			this.SetValueAndParseData(info.GetString("RawMessage"));
		}

		/// <summary>
		/// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
		/// </summary>
		/// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
		/// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
		/// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission. </exception>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("RawMessage", this.RawMessage);
		}

		/// <summary>
		/// Clones the message using the specified encoding characters
		/// </summary>
		/// <param name="encoding">The encoding characters to use for the copied message</param>
		/// <returns>
		/// A copy of the <see cref="HL7Message" />
		/// </returns>
		public HL7Message Clone(EncodingCharacters encoding)
		{
			HL7Message result = Create("");
			// A null argument keeps this message's current delimiter set on the copy, while each
			// segment still receives the null argument.
			result.encodingCharacters = encoding ?? this.encodingCharacters;

			foreach (HL7Segment seg in this.Segments)
			{
				result.segments.Add(seg.Clone(encoding));
			}

			return result;
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>Cloned <see cref="HL7Message"/></returns>
		public object Clone()
		{
			// The copy is made by re-parsing the serialized text, so it shares no node objects
			// with this instance.
			return Create(this.ToString());
		}

		/// <summary>
		/// Gets a collection of errors that occurred during parsing
		/// </summary>
		/// <value>
		/// The errors.
		/// </value>
		public ObservableCollection<ParserError> Errors => this.parser.ParserErrors;

	    /// <summary>
		/// Gets or sets a value indicating whether output segments are field terminated
		/// </summary>
		public bool FieldTerminateSegments
	    {
		    get { return this.fieldTerminateSegments; }

		    set
		    {
			    this.fieldTerminateSegments = value;
		    }
	    }

		#region Common Segments Properties

		/// <summary>
		/// HL7 message header
		/// </summary>
		public MSH MSH => this.msh ?? (this.msh = this.segments.FirstOrDefault<MSH>());

	    /// <summary>
		/// HL7 Patient identification
		/// </summary>
		public PID PID => this.segments.FirstOrDefault<PID>();

	    /// <summary>
		/// HL7 Event
		/// </summary>
		public EVN EVN => this.segments.FirstOrDefault<EVN>();

	    /// <summary>
		/// HL7 Patient Visit
		/// </summary>
		public PV1 PV1 => this.segments.FirstOrDefault<PV1>();

	    /// <summary>
		/// HL7 Insurance
		/// </summary>
		public IN1 IN1 => this.segments.FirstOrDefault<IN1>();

	    /// <summary>
		/// HL7 Common observation details
		/// </summary>
		public ORC ORC => this.segments.FirstOrDefault<ORC>();

	    /// <summary>
		/// HL7 Observation details
		/// </summary>
		public OBR OBR => this.segments.FirstOrDefault<OBR>();

	    /// <summary>
		/// HL7 Observation results
		/// </summary>
		public IList<OBX> OBXs => new ReadOnlyCollection<OBX>((IList<OBX>)this.segments.OfType<OBX>());

	    #endregion

		/// <summary>
		/// Gets or sets raw HL7 message data
		/// </summary>
		public string RawMessage
		{
			get
			{
				return this.ToString();
			}

			set
			{
				string valueToParse = value;

				this.SetValueAndParseData(valueToParse);

                // Parsing finishes and replaces the content before this check, so the message
                // holds the new data even when the setter throws.
                ParserError firstError = this.parser.ParserErrors.FirstOrDefault(p => p.IsError);

                if (firstError != null)
                {
                    throw new ParserException(firstError);
                }

			}
		}

		/// <summary>
		/// parses the incoming message data into segments
		/// </summary>
		/// <param name="value">message data to parse</param>
		private void SetValueAndParseData(string value)
		{
			this.segments.Clear();

			// since the Lazy Get() method of accessing the MSH segment relies on a parse of the data, 
			// when the message is non-connected (has not message data) this operation fails
			// so we will need to clear out MSH so a new one will be read when accessed
			msh = null;

			// Leading whitespace is trimmed only when the first character is a control character,
			// such as a framing byte or a stray line break; data that starts with a space is kept
			// as is.
			if (!string.IsNullOrEmpty(value) && char.IsControl(value[0]))
			{
				value = value.TrimStart(null);
			}

			this.parser.SetMessageData(value, -1);

            this.encodingCharacters = this.parser.EncodingCharacters;


			// An invalid location is skipped silently; an exception while building a segment is
			// recorded as a parser error and parsing goes on.
			foreach (HL7Parser.SegmentLocation segLocation in this.parser.Segments)
			{
                try {
                    if (segLocation.IsValid)
	                {
		                this.segments.InternalAdd(new HL7Segment(segLocation), false);
	                }
                } catch(Exception ex)
                {
                    // this code stops processing segments after 50 errors.
                    if (this.parser.ParserErrors.Count > 50)
                    {
                        break;
                    }

                    this.parser.AddParserError(ex.Message, null, segLocation.StartPosition, segLocation.Length, true);
                }
			}

            // The cache holds the trimmed input, so ToString returns that exact text until
            // something marks the message dirty, even if re-serializing would produce different
            // text.
            this.cachedMessage = this.OriginalMessage = value;
            this.IsDirty = false;
		}

		/// <summary>
		/// Finds a node or collection of nodes then performs the specified action against them
		/// </summary>
		/// <param name="path">The path to search</param>
		/// <param name="func">The action</param>
		public void Action(HL7Path path, Func<FindResult, bool> func)
		{
			foreach (FindResult result in this.Find(path))
			{
				if (func(result))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Finds the specified path in the message and returns an enumerated list of results
		/// </summary>
		/// <param name="path">The path to find</param>
		/// <returns>An IEnumerable collections of <see cref="FindResult"/> objects representing the final results</returns>
		public IEnumerable<FindResult> Find(HL7Path path)
		{
			List<HL7Segment> segments;

			// A segment repeat of zero or below means every segment with the name; a positive
			// value selects a single one, and a missing segment yields no results.
			if (path.SegmentRepeat <= 0)
			{
				segments = this.segments.All(c => c.SegmentName == path.Segment);
			}
			else
			{
				HL7Segment seg = this.segments.Get(path.Segment, path.SegmentRepeat);

				if (seg == null)
				{
					yield break;
				}

				segments = new List<HL7Segment> { seg };
			}

			for (int segIndex = 0; segIndex < segments.Count; segIndex++)
			{
				HL7Segment segment = segments[segIndex];
				int segRepeat = path.SegmentRepeat <= 0 ? segIndex + 1 : path.SegmentRepeat;

				// A field past the end still gives one result, with a null Field and Value, so
				// callers can see the path exists but is empty; SetValue on it does nothing.
				if (segment.Fields.Count <= path.Field)
				{
					yield return new FindResult
					{
						Field = null,
						Value = null,
						Path = new HL7Path(path.Segment, segRepeat, path.Field, 1, path.Component, path.Subcomponent)
					};
					continue;
				}

				HL7Field field = segment.Fields[path.Field];

				// A repeat of zero means every repeat, 1 through Repeats.Count; any other value
				// means just that repeat.
				int repStart = path.Repeat == 0 ? 1 : path.Repeat;
				int repEnd = (path.Repeat == 0) ? field.Repeats.Count : path.Repeat;

				for (int rep = repStart; rep <= repEnd; rep++)
				{
					yield return new FindResult
					{
						Segment = segment,
						Field = field,
						Value = field[rep, path.Component, path.Subcomponent],
						Path = new HL7Path(path.Segment, segRepeat, path.Field, rep, path.Component, path.Subcomponent)
					};
				}
			}
		}

		/// <summary>
		/// Tries to get the value specified by the path supplied
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="val">The val.</param>
		/// <returns>value specifying whether the value was found</returns>
		public SeekResult TryGet(HL7Path path, out string val)
		{
			if (path == HL7Path.MessagePath)
			{
				val = this.ToString();
				return SeekResult.Found;
			}
			else
			{
				// Empty rather than null, so callers get a usable string whenever the segment is
				// missing.
				val = string.Empty;

				HL7Segment segment = segments.Get(path.Segment, path.SegmentRepeat);

				if (segment == null)
				{
					return SeekResult.SegmentNotFound;
				}

				// Looked up with create set to false so a read never adds a field to the message.
				HL7Field field = segment.GetOrCreate(path.Field, create: false);

				// A repeat past the field's last one is not found either.
				if (field == null || path.Repeat > field.Repeats.Count)
				{
					return SeekResult.NotFound;
				}

				val = this[path];
			}

			return SeekResult.Found;
		}

		/// <summary>
		/// Gets or sets the <see cref="System.String" /> with the specified path.
		/// </summary>
		/// <value>
		/// The <see cref="System.String" />.
		/// </value>
		/// <param name="path">The path.</param>
		/// <returns>
		/// string value found at that path
		/// </returns>
		public string this[HL7Path path]
		{
			get
			{
				return this.Get(path.Segment, path.SegmentRepeat, path.Field, path.Repeat, path.Component, path.Subcomponent);
			}

			set
			{
				this.Set(path.Segment, path.SegmentRepeat, path.Field, path.Repeat, path.Component, path.Subcomponent, value);
			}
		}

		/// <summary>
		/// Finds a value at the given path, optionally unescaping it.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="unescape">if set to <c>true</c> [unescape].</param>
		/// <returns>value found at the path</returns>
		public string this[HL7Path path, bool unescape]
		{
			get
			{
				string val = this[path];

				if (unescape)
				{
					return this.EncodingCharacters.UnescapeValue(val);
				}
				else
				{
					return val;
				}
			}
		}

		/// <summary>
		/// Finds a value at the given path, optionally unescaping it.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="unescape">if set to <c>true</c> [unescape].</param>
		/// <returns>value found at the path</returns>
		public string this[string path, bool unescape]
		{
			get
			{
				string val = this[path];

				if (unescape)
				{
					return this.EncodingCharacters.UnescapeValue(val);
				}
				else
				{
					return val;
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="System.String"/> with the specified path (string)
		/// </summary>
		/// <value>
		/// The <see cref="System.String"/>.
		/// </value>
		/// <param name="path">The path.</param>
		/// <returns>
		/// string contents found at that path
		/// </returns>
		/// <remarks>
		/// 
		/// Returns null if the path is not found
		/// 
		/// </remarks>
		public string this[string path]
		{
			get
			{
				HL7Path hl7Path = new HL7Path(path);

				return this[hl7Path];
			}

			set
			{
				HL7Path hl7Path = new HL7Path(path);

				this[hl7Path] = value;
			}
		}

		/// <summary>
		/// Gets the <see cref="System.String"/> with the specified segment.
		/// </summary>
		/// <value>
		/// The <see cref="System.String"/>.
		/// </value>
		/// <param name="segment">The segment.</param>
		/// <param name="segmentRepeat">The segment repeat.</param>
		/// <param name="field">The field.</param>
		/// <returns>
		/// value found at the path
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// if passed a 0 based index
		/// </exception>
		public string this[string segment, int segmentRepeat, int field]
		{
			get
			{
				// The shorter indexers check that their missing indexes are 1 but pass 0 to Get
				// and Set, which the path lookup treats as the whole field or the whole repeat
				// rather than the first element.
				ValidateIndexes(segment, segmentRepeat, field, 1, 1, 1);

				return this.Get(segment, segmentRepeat, field, 0, 0, 0);
			}

			set
			{
				ValidateIndexes(segment, segmentRepeat, field, 1, 1, 1);

				this.Set(segment, segmentRepeat, field, 0, 0, 0, value);
			}
		}

		/// <summary>
		/// Gets the <see cref="System.String"/> with the specified segment.
		/// </summary>
		/// <value>
		/// The <see cref="System.String"/>.
		/// </value>
		/// <param name="segment">The segment.</param>
		/// <param name="segmentRepeat">The segment repeat.</param>
		/// <param name="field">The field.</param>
		/// <param name="repeat">The repeat.</param>
		/// <returns>
		/// value found at the path
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// if passed a 0 based index
		/// </exception>
		public string this[string segment, int segmentRepeat, int field, int repeat]
		{
			get
			{
				ValidateIndexes(segment, segmentRepeat, field, repeat, 1, 1);

				return this.Get(segment, segmentRepeat, field, repeat, 0, 0);
			}

			set
			{
				ValidateIndexes(segment, segmentRepeat, field, repeat, 1, 1);

				this.Set(segment, segmentRepeat, field, repeat, 0, 0, value);
			}
		}

		/// <summary>
		/// Gets the <see cref="System.String"/> with the specified segment.
		/// </summary>
		/// <value>
		/// The <see cref="System.String"/>.
		/// </value>
		/// <param name="segment">The segment.</param>
		/// <param name="segmentRepeat">The segment repeat.</param>
		/// <param name="field">The field.</param>
		/// <param name="repeat">The repeat.</param>
		/// <param name="component">The component.</param>
		/// <returns>
		/// value found at the path
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// if passed a 0 based index
		/// </exception>
		public string this[string segment, int segmentRepeat, int field, int repeat, int component]
		{
			get
			{
				ValidateIndexes(segment, segmentRepeat, field, repeat, component, 1);

				return this.Get(segment, segmentRepeat, field, repeat, component, 0);
			}

			set
			{
				ValidateIndexes(segment, segmentRepeat, field, repeat, component, 1);

				this.Set(segment, segmentRepeat, field, repeat, component, 0, value);
			}
		}

		/// <summary>
		/// Gets the <see cref="System.String"/> with the specified segment.
		/// </summary>
		/// <value>
		/// The <see cref="System.String"/>.
		/// </value>
		/// <param name="segment">The segment.</param>
		/// <param name="segmentRepeat">The segment repeat.</param>
		/// <param name="field">The field.</param>
		/// <param name="repeat">The repeat.</param>
		/// <param name="component">The component.</param>
		/// <param name="subcomponent">The subcomponent.</param>
		/// <returns>
		/// value found at the path
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// if passed a 0 based index
		/// </exception>
		public string this[string segment, int segmentRepeat, int field, int repeat, int component, int subcomponent]
		{
			get
			{
				ValidateIndexes(segment, segmentRepeat, field, repeat, component, subcomponent);

				return this.Get(segment, segmentRepeat, field, repeat, component, subcomponent);
			}

			set
			{
				ValidateIndexes(segment, segmentRepeat, field, repeat, component, subcomponent);

				this.Set(segment, segmentRepeat, field, repeat, component, subcomponent, value);
			}
		}

		/// <summary>
		/// Gets the specified value at the indexes supplied
		/// </summary>
		/// <param name="segment">The segment.</param>
		/// <param name="segmentRepeat">The segment repeat.</param>
		/// <param name="field">The field.</param>
		/// <param name="repeat">The repeat.</param>
		/// <param name="component">The component.</param>
		/// <param name="subcomponent">The subcomponent.</param>
		/// <returns>
		/// The value found at the specified position in the message
		/// </returns>
		private string Get(string segment, int segmentRepeat, int field, int repeat, int component, int subcomponent)
		{
			HL7Segment seg = this.segments.Get(segment, segmentRepeat);

			if (seg == null)
			{
				return null;
			}

			return seg.GetValue(field, repeat, component, subcomponent);
		}

		/// <summary>
		/// Sets the value.
		/// </summary>
		/// <param name="segment">The segment.</param>
		/// <param name="segmentRepeat">The segment repeat.</param>
		/// <param name="field">The field.</param>
		/// <param name="repeat">The repeat.</param>
		/// <param name="component">The component.</param>
		/// <param name="subcomponent">The subcomponent.</param>
		/// <param name="val">The value.</param>
		private void Set(string segment, int segmentRepeat, int field, int repeat, int component, int subcomponent, string val)
		{
			HL7Segment seg = this.segments.Get(segment, segmentRepeat);

			if (seg == null)
			{
				// Writing to a segment that does not exist does nothing; segments are never
				// created on set.
				return;
			}

			seg.SetValue(field, repeat, component, subcomponent, val);
		}

		#region Message Format Support

		/// <summary>
		/// This represents a best guess at the HL7 message type (in one string) using MessageCode^TriggerEvent
		/// </summary>
		public string MessageType
		{
			get
			{
				string messageType = this.TriggerEvent;

				if (!string.IsNullOrEmpty(messageType))
				{
					return this.MessageCode + "^" + messageType;
				}
				else
				{
					return this.MessageCode;
				}
			}
		}

		/// <summary>
		/// Gets or sets the message code.
		/// </summary>
		/// <value>The message code.</value>
		public string MessageCode
		{
			get
			{
				return this["MSH", 1, 9, 1, 1];
			}

			set
			{
				this["MSH", 1, 9, 1, 1] = value;
			}
		}

		/// <summary>
		/// Gets or sets the trigger event.
		/// </summary>
		/// <value>The trigger event.</value>
		public string TriggerEvent
		{
			get
			{
				string s = this["MSH", 1, 9, 1, 2];

				if (string.IsNullOrEmpty(s))
				{
					// For an ADT message with no trigger in MSH-9.2, the event type code from EVN
					// is used instead.
					if (this.MessageCode == "ADT")
					{
						EVN evn = this.segments.FirstOrDefault<EVN>();

						if (evn != null)
						{
							s = evn.EventTypeCode_01.Value;
						}
					}
				}

				return s;
			}

			set
			{
				this["MSH", 1, 9, 1, 2] = value;
			}
		}

		/// <summary>
		/// gets the message date/time from the MSH Segment, Date/Time of Message field.  returns null if unable to parse out the date
		/// </summary>
		public DateTimeOffset? MessageDateTime
		{
			get
			{
				string value = this["MSH", 1, 7];
				HL7DateTime dateTime;

				if (HL7DateTime.TryParse(value, out dateTime))
				{
					return dateTime.DateTimeOffset;
				}

				return null;
			}
		}

		#endregion

		/// <summary>
		/// Writes a unique offset value to each selectable component in the message
		/// </summary>
		public void UpdateOffsets()
		{
			int offset = 0;

			foreach (var seg in this.Segments)
			{
				foreach (var fld in seg.Fields)
				{
					// Each field after the first adds one for its separator. In MSH, fields 1 and
					// 2 are the separator and the encoding characters themselves, so counting
					// starts only at field 3; in other segments it starts at field 1.
					if (fld.Index > 2 || (fld.Index > 0 && !seg.IsMsh))
					{
						offset++;
					}

					fld.Offset = offset;

					foreach (var rep in fld.Repeats)
					{
						if (rep.Index > 1)
						{
							offset++;
						}

						foreach (var comp in rep.Components)
						{
							if (comp.Index > 1)
							{
								offset++;
							}

							foreach (var subComp in comp.Subcomponents)
							{
								if (subComp.Index > 1)
								{
									offset++;
								}

								subComp.Offset = offset;
								// Offsets count escaped text, so they line up with the serialized
								// string and not with unescaped values.
								offset += subComp.EscapedValue.Length;
							}
						}
					}
				}

				// One extra position for the segment terminator. For "PID|A^B\r": PID gets 0, A
				// gets 4, B gets 6, and the next segment starts at 8.
				offset++;
			}
		}

		/// <summary>
		/// Returns an <see cref="HL7Subcomponent"/> from the message instance when given the path
		/// to said instance.  Can optionally create instances if the path contains indexes pointing 
		/// to items not currently existing in the message
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="create">The create.</param>
		/// <returns>returns null if the subcomponent doesn't exist</returns>
		public HL7Subcomponent GetSubComponentFromPath(HL7Path path, bool create)
		{
			if (!path.IsValuePath)
			{
				return null;
			}

			HL7Segment segment = this.segments.Get(path.Segment, path.SegmentRepeat);

			if (segment == null)
			{
				return null;
			}

			HL7Field field = segment.GetOrCreate(path.Field, create);

			if (field == null)
			{
				return null;
			}

			return field.GetOrCreate(path.Repeat, path.Component, path.Subcomponent, create);
		}

		/// <summary>
		/// Given an offset, returns a string path which points to what object is at that offset
		/// </summary>
		/// <param name="offset">integer offset</param>
		/// <param name="startOffset">the start offset.</param>
		/// <returns>a string representing the hl7 path based on a hl7 number/schema (e.g. MSH.5.1)</returns>
		/// <remarks>offset is expected to be between [0 - length-1] of message</remarks>
		public HL7Path GetPathFromOffset(int offset, out int startOffset)
		{
			startOffset = -1;

			// The first segment is the fallback, so an offset before every field start resolves to
			// the first segment.
			HL7Segment lastSegment = this.segments.FirstOrDefault();

			foreach (var segment in this.segments)
			{
				HL7Field firstField = segment.Fields.FirstOrDefault();

				if (firstField == null)
				{
					continue;
				}

				// Segments are assumed to be in ascending offset order; the loop stops at the
				// first segment that starts after the offset. UpdateOffsets has to run first for
				// this to be meaningful.
				if (firstField.Offset <= offset)
				{
					lastSegment = segment;
					continue;
				}

				break;
			}

			if (lastSegment != null)
			{
				HL7Field lastField = lastSegment.Fields.FirstOrDefault();

				foreach (var fld in lastSegment.Fields)
				{
					if (fld.Offset <= offset)
					{
						lastField = fld;
                        continue;
					}

                    break;
                }

				if (lastField != null)
				{
					startOffset = lastField.Offset;

					foreach (var subcmp in lastField.AllSubComponents())
					{
						// The upper bound is inclusive, so an offset just past the last character
						// of a subcomponent (where its delimiter sits) still maps to that
						// subcomponent; the first match in walk order wins when two ranges touch.
						if (offset >= subcmp.Offset && offset <= (subcmp.Offset + subcmp.EscapedValue.Length))
						{
							return subcmp.Path;
						}
					}

					// If the offset falls on a separator that no subcomponent covers, this falls
					// back to the first subcomponent of the field.
					return new HL7Path(lastSegment.SegmentName, lastSegment.Repeat, lastField.Index, 1, 1, 1);
				}
			}

			return HL7Path.Empty;
		}

		/// <summary>
		/// Given an offset, returns the objects found at said position
		/// </summary>
		/// <param name="offset">The offset.</param>
		/// <returns>
		/// An <see cref="HL7Subcomponent"/> object
		/// </returns>
		public HL7Subcomponent GetNodeFromOffset(int offset)
		{
			int startOffset;
			HL7Path p = this.GetPathFromOffset(offset, out startOffset);

			if (!p.IsValuePath)
			{
				return null;
			}

			return this.GetSubComponentFromPath(p, false);
		}

		/// <summary>
		/// Gets the message, regardless of whether or not it is dirty
		/// </summary>
		/// <param name="encodingCharacters">Encoding to use during Get operation
		/// This can differ from the existing encoding values
		/// </param>
		/// <returns>Message contents</returns>
		public string Get(EncodingCharacters encodingCharacters = null)
		{
            // Unlike ToString, this never reads or fills the cache, so a different delimiter set
            // can be applied without corrupting it.
            if (this.Segments.Count == 0)
            {
                return string.Empty;
            }

            // The buffer size is sized up from the original length, with a floor of 0x1400
            // characters, or 0x8000 when no original text exists; it affects only allocation, not
            // output.
            int len = (this.OriginalMessage != null)
				? Math.Max(0x1400, (int)(this.OriginalMessage.Length * 1.5))
				: 0x8000;

			StringBuilder sb = new StringBuilder(len);

			foreach (HL7Segment s in this.Segments)
			{
				s.Get(sb, encodingCharacters);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Finds the position where the MSH segment starts in the message
		/// </summary>
		/// <param name="message">The message.</param>
		/// <returns>The index of the MSH segment, or -1 if none is found</returns>
		public static int FindMSHStart(string message)
		{
			// At least one character after the 4-character candidate is required, so a message
			// that is just "MSH|" returns -1.
			for (int mshindex = 0; (mshindex + 4) < message.Length; mshindex++)
			{
				char peek1 = message[mshindex];

				if (peek1 != 'M')
				{
					continue;
				}

				char peek2 = message[mshindex + 1];

				if (peek2 != 'S')
				{
					continue;
				}

				char peek3 = message[mshindex + 2];

				if (peek3 != 'H')
				{
					continue;
				}

				// A non-alphanumeric fourth character is taken as the field separator, so a longer
				// token such as "MSHX" is not treated as a header.
				if (!char.IsLetterOrDigit(message[mshindex + 3]))
				{
					return mshindex;
				}
			}

			return -1;
		}
		/// <summary>
		/// Best efforts to clean up messages that don't follow the spec dictate
		/// </summary>
		/// <param name="message">The message.</param>
		/// <returns>A cleaned up HL7 message</returns>
		public static string BestEffortCleanup(string message)
		{
			// Unfortunately, some lllp interfaces seem to be more creative and less compliant than other
			// but we don't want to give up too easily.  So we clean up the most common non-compliance
			// we do this by rebuilding the message with a cleanup strategy:
			// 1. We strip off any leading characters before MSH
			// 2. Only a line break followed by a segment name and the field separator starts a new segment,
			//    and it is replaced by the segment terminator (CR)
			// 3. Other line breaks (e.g. inside free-form text fields) are removed
			// 4. We also want to make sure that we end with \r
			StringBuilder sb = new StringBuilder(message.Length);

			int index = FindMSHStart(message);

			if (index == -1)
			{
				return message;
			}

			// FindMSHStart only returns an index with at least one character after "MSH", so this
			// index is in range.
			char separator = message[index + 3];
			bool segmentTerminated = false;

			for (int len = message.Length, i = index; i < len; i++)
			{
				char c = message[i];

				if (c == '\r' || c == '\n')
				{
					// Only the first line break in a run can turn into a segment terminator; later
					// ones in the same run are dropped, so "\r\n" becomes a single "\r".
					if (!segmentTerminated && i + 4 < message.Length)
					{
						char msh1 = message[i + 1];
						char msh2 = message[i + 2];
						char msh3 = message[i + 3];

						// A line break becomes a terminator only when it is followed by a letter,
						// two letters or digits, and the same field separator MSH uses; every
						// other CR or LF is removed.
						if (char.IsLetter(msh1) && char.IsLetterOrDigit(msh2) && char.IsLetterOrDigit(msh3) && separator == message[i + 4])
						{
							sb.Append('\r');
							segmentTerminated = true;
						}
					}
				}
				else
				{
					sb.Append(c);
					segmentTerminated = false;
				}
			}

			// if doesn't end with a segment separator, add that character too
			if (sb.Length > 0 && sb[sb.Length - 1] != '\r')
			{
				sb.Append('\r');
			}

			return sb.ToString();
		}

		/// <summary>
		/// Gets a list of the order groups contained in the message
		/// </summary>
		/// <returns>
		/// An <see cref="IList{OrderGroup}" /> object
		/// </returns>
		/// <remarks>
		/// 
		/// HL7 orders aren't typically flat order structures.  An HL7 message might have an order parent object
		/// followed by multiple child objects and sometimes multiple parent objects.  It is up to the PMS
		/// and/or engines to decide whether or not that means a single flat order.
		/// 
		/// This method will simply group the objects together in a list of related orders.  So an HL7 order
		/// object with multiple observations (e.g. Radiology) will return an <see cref="OrderGroup" />
		/// which has a reference to the common ORC, the OBR segments, and the related
		/// OBX segments
		/// 
		/// </remarks>
		public IList<OrderGroup> GetOrderGroups()
		{
            bool prevSegmentWasOBX = false;

			int totalLen = this.Segments.Count;
			var groups = new List<OrderGroup>(5);

			OrderGroup currentGroup = null;

			for (int i = 0; i < totalLen; i++)
			{
				var seg = this.Segments[i];

				// Segment names are compared in upper case, so lower-case names are grouped too;
				// all other segments are ignored.
				switch (seg.SegmentName.ToUpper())
				{
					case "ORC":

						// An ORC always starts a fresh group, even if the group before it is still
						// empty.
						currentGroup = new OrderGroup();
						groups.Add(currentGroup);
						currentGroup.ORC = seg.Cast<ORC>();
                        prevSegmentWasOBX = false;

						break;

					case "OBR":

						// An OBR that follows an OBX starts a new group, so every group's
						// observations stay attached to the request that came before them.
						if (currentGroup == null || prevSegmentWasOBX)
						{
							currentGroup = new OrderGroup();
							groups.Add(currentGroup);
						}

						currentGroup.OBRs.Add(seg.Cast<OBR>());

						prevSegmentWasOBX = false;
						break;

					case "OBX":

						// An OBX with no ORC or OBR before it still gets its own group, so it is
						// not dropped.
						if (currentGroup == null)
						{
							currentGroup = new OrderGroup();
							groups.Add(currentGroup);
						}

						currentGroup.OBXs.Add(seg.Cast<OBX>());

						prevSegmentWasOBX = true;
						break;
				}
			}

			return groups;
		}

		/// <summary>
		/// Converts this message to its plain string representation
		/// </summary>
		/// <returns>
		/// The raw HL7 message
		/// </returns>

		public override string ToString()
		{
			// A non-null cache is returned as is; edits have to set IsDirty so that a new string
			// is built here.
			if (this.cachedMessage != null)
			{
				return this.cachedMessage;
			}

			if (this.Segments.Count == 0)
			{
				return string.Empty;
			}

			EncodingCharacters encoding = this.EncodingCharacters;

			int len = (this.OriginalMessage != null)
				? Math.Max(0x1400, (int)(this.OriginalMessage.Length * 1.25))
				: 0x8000;
			StringBuilder sb = new StringBuilder(len);

            foreach (HL7Segment segment in this.Segments)
            {
                segment.Get(sb, encoding);
            }

			this.cachedMessage = sb.ToString();

			return this.cachedMessage;
		}

		/// <summary>
		/// Differences the specified message.
		/// </summary>
		/// <param name="hl7Message">The message to compare.</param>
		/// <returns>differences in nodes</returns>
		public DifferenceResults Difference(HL7Message hl7Message)
		{
			IEnumerable<HL7Subcomponent> rightNodes = hl7Message.Segments.SelectMany(s => s.AllNodes);


			// ToDictionary throws on a duplicate path, so the right-hand message must not yield
			// two nodes with the same path.
			Dictionary<HL7Path, HL7Subcomponent> rnodes = rightNodes.ToDictionary(at => at.Path);
			// This copy is taken before any removals, so it keeps every right-hand node even after
			// rnodes is drained below.
			Dictionary<HL7Path, HL7Subcomponent> lnodes = new Dictionary<HL7Path, HL7Subcomponent>(rnodes);
			Dictionary<HL7Path, HL7Subcomponent> self = new Dictionary<HL7Path, HL7Subcomponent>(rnodes.Count);
			List<ChangeEvent> changes = new List<ChangeEvent>();

			foreach (HL7Segment leftSegment in this.Segments)
			{
				// assumed to be on the left, since we're trying to merge into this message (i.e. make "this" match the right)
				foreach (var subcomponent in leftSegment.AllNodes)
				{
					if (string.IsNullOrEmpty(subcomponent.EscapedValue) == false)
					{
						// Only non-empty left nodes are recorded here, while lnodes holds every
						// right node; note the constructor order passes this as LNodes and lnodes
						// as RNodes.
						self.Add(subcomponent.Path, subcomponent);
					}

					HL7Path leftPath = subcomponent.Path;
					HL7Subcomponent rightSubcomponent;

					if (rnodes.TryGetValue(leftPath, out rightSubcomponent))
					{
						string left = subcomponent.EscapedValue ?? string.Empty;
						string right = rightSubcomponent.EscapedValue ?? string.Empty;

						ChangeType type;

						// The change type is decided before the equality check: both sides
						// non-empty gives Modified, only the right non-empty gives Added, anything
						// else gives Deleted. An event is still only added when the escaped
						// strings differ.
						if (left.Length > 0 && right.Length > 0)
						{
							type = ChangeType.Modified;
						}
						else if (right.Length > 0)
						{
							type = ChangeType.Added;
						}
						else
						{
							type = ChangeType.Deleted;
						}

						if (left != right)
						{
							changes.Add(new ChangeEvent
							{
								ChangeType = type,
								CurrentValue = right,
								PreviousValue = left,
								Path = subcomponent.Path
							});
						}

						// Matched paths are removed so the per-segment and final passes below
						// report only right nodes with no left counterpart.
						rnodes.Remove(leftPath);
					}
					else if (string.IsNullOrEmpty(subcomponent.Value) == false)
					{
						changes.Add(new ChangeEvent
						{
							ChangeType = ChangeType.Deleted,
							PreviousValue = subcomponent.EscapedValue,
							CurrentValue = string.Empty,
							Path = subcomponent.Path
						});
					}
				}

				// handle the rest of the right nodes
				foreach (var subcomponent in rnodes.Where(c => string.IsNullOrEmpty(c.Value.Value) == false && c.Key.Segment == leftSegment.SegmentName && c.Key.SegmentRepeat == leftSegment.Repeat).ToList())
				{
					changes.Add(new ChangeEvent
					{
						ChangeType = ChangeType.Added,
						Path = subcomponent.Value.Path,
						CurrentValue = subcomponent.Value.EscapedValue,
						PreviousValue = string.Empty,
					});

					rnodes.Remove(subcomponent.Key);
				}
			}

			// and a final cleanup
			foreach (var kvp in rnodes.Where(kvp => string.IsNullOrEmpty(kvp.Value.Value) == false))
			{
				changes.Add(new ChangeEvent
				{
					ChangeType = ChangeType.Added,
					Path = kvp.Value.Path,
					CurrentValue = kvp.Value.EscapedValue,
					PreviousValue = string.Empty,
				});
			}

			// tricky part here is the segment index.  there can be one per message (if multiple of a segment exist)
			// so we work out the first time they aren't the same as another
			int index = 0;

			while (index < this.Segments.Count && index < hl7Message.Segments.Count)
			{
				HL7Segment leftSegment = this.Segments[index];
				HL7Segment rightSegment = hl7Message.Segments[index];

				if (leftSegment.SegmentName != rightSegment.SegmentName)
				{
					changes.Add(
						new ChangeEvent
						{
							ChangeType = ChangeType.SegmentIndex,
							PreviousValue = leftSegment.SegmentName,
							CurrentValue = rightSegment.SegmentName,
							Path = leftSegment.Path,
							Note = $"Segments in message differ starting at segment index {index + 1}.",
						});

					break;
				}

				index++;
			}

			return new DifferenceResults(self, lnodes, changes);
		}

		/// <summary>
		/// contains the data from a Find() operation
		/// </summary>
		public struct FindResult
		{
			private HL7Segment segment;
			private HL7Field field;
			private HL7Path path;
			private string value;

			/// <summary>
			/// Gets the segment
			/// </summary>
			public HL7Segment Segment
			{
				get
				{
					return this.segment;
				}

				internal set
				{
					this.segment = value;
				}
			}

			/// <summary>
			/// Gets the field
			/// </summary>
			public HL7Field Field
			{
				get
				{
					return this.field;
				}

				internal set
				{
					this.field = value;
				}
			}

			/// <summary>
			/// Gets the path
			/// </summary>
			public HL7Path Path
			{
				get
				{
					return this.path;
				}

				internal set
				{
					this.path = value;
				}
			}

			/// <summary>
			/// Gets the value
			/// </summary>
			public string Value
			{
				get
				{
					return this.value;
				}

				internal set
				{
					this.value = value;
				}
			}

			/// <summary>
			/// Sets the value.
			/// </summary>
			/// <param name="value">The value.</param>
			public void SetValue(string value)
			{
				if (this.Field != null)
				{
					this.Field.SetValue(this.Path.Repeat, this.Path.Component, this.Path.Subcomponent, value);
				}
			}
		}

        /// <summary>
        /// Stores the results of a difference operation
        /// </summary>
        public class DifferenceResults
        {
            private Dictionary<HL7Path, HL7Subcomponent> leftNodes;
            private Dictionary<HL7Path, HL7Subcomponent> rightNodes;
            private List<ChangeEvent> changes;

            /// <summary>
            /// Initializes a new instance of the <see cref="DifferenceResults"/> class.
            /// </summary>
            /// <param name="lnodes">The left nodes.</param>
            /// <param name="rnodes">The right nodes.</param>
            /// <param name="changes">The changes.</param>
            public DifferenceResults(Dictionary<HL7Path, HL7Subcomponent> lnodes, Dictionary<HL7Path, HL7Subcomponent> rnodes, List<ChangeEvent> changes)
            {
                this.LNodes = lnodes;
                this.RNodes = rnodes;
                this.Changes = changes;
            }

            /// <summary>
            /// Gets or sets the left nodes.
            /// </summary>
            /// <value>The left nodes.</value>
            public Dictionary<HL7Path, HL7Subcomponent> LNodes
            {
                get
                {
                    return this.leftNodes;
                }

                private set
                {
                    this.leftNodes = value;
                }
            }

            /// <summary>
            /// Gets or sets the right nodes.
            /// </summary>
            /// <value>The right nodes.</value>
            public Dictionary<HL7Path, HL7Subcomponent> RNodes
            {
                get
                {
                    return this.rightNodes;
                }

                private set
                {
                    this.rightNodes = value;
                }
            }

            /// <summary>
            /// Gets or sets the changes.
            /// </summary>
            /// <value>The changes.</value>
            public List<ChangeEvent> Changes
            {
                get
                {
                    return this.changes;
                }

                private set
                {
                    this.changes = value;
                }
            }
        }
        
        /// <summary>
        /// Throws if the segment array access values from a slashpath are out of bounds
        /// </summary>
        /// <param name="segment">The segment.</param>
        /// <param name="segmentRepeat">The segment repeat.</param>
        /// <param name="field">The field.</param>
        /// <param name="repeat">The repeat.</param>
        /// <param name="component">The component.</param>
        /// <param name="subcomponent">The subcomponent.</param>
        /// <exception cref="System.ArgumentException">
        /// 
        /// HL7 does not use 0 based indexing
        /// 
        /// </exception>
        private static void ValidateIndexes(string segment, int segmentRepeat, int field, int repeat, int component, int subcomponent)
        {
            HL7Segment.ValidateSegmentName(segment);

            if (segmentRepeat <= 0)
            {
                throw new ArgumentException(string.Format("'{0}' is an invalid segmentRepeat value. It must be greater than 0", segmentRepeat), nameof(segmentRepeat));
            }

            if (field <= 0)
            {
                throw new ArgumentException(string.Format("'{0}' is an invalid field value. It must be greater than 0", field), nameof(field));
            }

            if (repeat <= 0)
            {
                throw new ArgumentException(string.Format("'{0}' is an invalid repeat value. It must be greater than 0", repeat), nameof(repeat));
            }

            if (component <= 0)
            {
                throw new ArgumentException(string.Format("'{0}' is an invalid component value. It must be greater than 0", component), nameof(component));
            }

            // This repeats the component check, so a subcomponent of zero or below reaches Get and
            // Set unchecked.
            if (component <= 0)
            {
                throw new ArgumentException(string.Format("'{0}' is an invalid subcomponent value. It must be greater than 0", subcomponent), nameof(subcomponent));
            }
        }
    }
}
