/*
 * Represents an address inside an HL7 message as a value made of segment name, segment repeat,
 * field, field repeat, component and subcomponent. Text such as "MSH[2]-9[1].2.1" becomes a value
 * through TryParse, which Parse, the string constructor, deserialization and HL7PathString all
 * call, and ToString turns a value back into text. Sentinel numbers give the parts extra meaning:
 * 0 stands for "*" (all), -1 for "x" (relative) in the two repeat slots, and Field -1 marks a path
 * that names only a segment. Equality, ordering and hashing all compare the segment name ignoring
 * case, and WildCardCompare treats zero or negative parts of a pattern as matching anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace Alrora.Core.HL7
{
    [Serializable]
    public struct HL7Path : IPath, IComparable<HL7Path>, ISerializable
    {
        /// <summary>
        /// Key under which GetObjectData stores the text form, and the first key the deserializing
        /// constructor tries.
        /// </summary>
        public const string HL7PathDataFormat = "Hl7Path";

        /// <summary>
        /// TryParse splits "PID[2]" on these characters into "PID", "2" and "".
        /// </summary>
        static readonly char[] BracketDelimiters = new char[] { '[', ']' };
        /// <summary>
        /// The empty segment makes IsEmpty true; StripRepeats and failed deserialization both
        /// return this value.
        /// </summary>
        public static readonly HL7Path Empty = new HL7Path { Segment = "", SegmentRepeat = 1, Field = 1, Repeat = 1, Component = 1, Subcomponent = 1 };
        /// <summary>
        /// The "***" segment stands for the whole message; ToString prints only "***", and
        /// TryParse("***") yields exactly this value.
        /// </summary>
        public static readonly HL7Path MessagePath = new HL7Path { Segment = "***", SegmentRepeat = 1, Field = 1, Repeat = 1, Component = 1, Subcomponent = 1 };
        /// <summary>
        /// Field and lower parts keep the struct default of 0, so ToString gives "MSH[1]-0".
        /// </summary>
        public static readonly HL7Path MessageHeaderPath = new HL7Path { Segment = "MSH", SegmentRepeat = 1 };
        public static readonly HL7Path FieldSeparatorPath = new HL7Path { Segment = "MSH", SegmentRepeat = 1, Field = 1, Repeat = 1, Component = 1, Subcomponent = 1 };
        public static readonly HL7Path EncodingCharacterPath = new HL7Path { Segment = "MSH", SegmentRepeat = 1, Field = 2, Repeat = 1, Component = 1, Subcomponent = 1 };
        public static readonly HL7Path MessageDateTimePath = new HL7Path { Segment = "MSH", SegmentRepeat = 1, Field = 7, Repeat = 1, Component = 1, Subcomponent = 1 };
        /// <summary>
        /// Component and Subcomponent 0 make ToString stop after the field, giving "MSH[1]-9".
        /// </summary>
        public static readonly HL7Path MessageTypeAndTriggerPath = new HL7Path { Segment = "MSH", SegmentRepeat = 1, Field = 9, Repeat = 1, Component = 0, Subcomponent = 0 };
        public static readonly HL7Path MessageTypePath = new HL7Path { Segment = "MSH", SegmentRepeat = 1, Field = 9, Repeat = 1, Component = 1, Subcomponent = 1 };
        /// <summary>
        /// ToString gives "MSH[1]-9.2.1".
        /// </summary>
        public static readonly HL7Path TriggerEventPath = new HL7Path { Segment = "MSH", SegmentRepeat = 1, Field = 9, Repeat = 1, Component = 2, Subcomponent = 1 };

        string segment;         // MSH
        int segmentRepeat;      // 1 = MSH, 2 = MSH[2], 0 = MSH[*], -1 = MSH[x]
        int field;              // MSH-9
        int repeat;             // MSH-9[1]
        int component;          // MSH-9[1].2
        int subcomponent;       // MSH-9[1].2.3

        /// <summary>
        /// TryParse assigns this through its out argument; when it reports failure the constructor
        /// throws.
        /// </summary>
        public HL7Path(string stringPath)
        {
            if (!HL7Path.TryParse(stringPath, out this))
                throw new Exception(string.Format("Invalid HL7 path {0}", stringPath));
        }

        /// <summary>
        /// Field, repeat, component and subcomponent are left at 0, not at the -1 field marker that
        /// SegmentPath uses, so IsSegmentPath is false for these values and ToString prints e.g.
        /// "PID[1]-0".
        /// </summary>
        public HL7Path(string seg, int segRep)
        {
            // Any string of three or more characters passes, as does "*"; any shorter string
            // throws.
            if (seg.Length < 3 && seg != "*" && (seg.Length != 4 || seg[0] != 'Z'))
                throw new ArgumentException("Invalid segment - must be exactly 3 characters long");

            // Zero, the "*" wildcard, is accepted; negative repeats, including the -1 relative
            // marker, are rejected.
            if (segRep < 0)
                throw new ArgumentException("Invalid segment repeat - must be greater than zero");

            segment = seg;
            segmentRepeat = segRep;
            field = 0;
            repeat = 0;
            component = 0;
            subcomponent = 0;
        }

        /// <summary>
        /// Performs no validation; a null segment becomes "". Every navigation helper and
        /// TryParse's finally block build values through this constructor.
        /// </summary>
        public HL7Path(string seg, int segRep, int field, int fieldRep, int comp, int subcomp)
        {
            segment = seg ?? "";
            segmentRepeat = segRep;
            this.field = field;
            repeat = fieldRep;
            component = comp;
            subcomponent = subcomp;
        }

        /// <summary>
        /// Reads the text under HL7PathDataFormat; if that read throws, it tries the "HL7Path" key,
        /// and if both throw the value becomes Empty. The result of TryParse is not checked, so
        /// unparsable text leaves whatever partial value TryParse built.
        /// </summary>
        private HL7Path(SerializationInfo info, StreamingContext context)
        {
            try
            {
                var paths = info.GetString(HL7PathDataFormat);
                HL7Path.TryParse(paths, out this);
            }
            catch (Exception)
            {
                // Try to read the path format without versioning
                try
                {
                    var paths = info.GetString("HL7Path");
                    HL7Path.TryParse(paths, out this);
                }
                catch (Exception)
                {
                    this = HL7Path.Empty;
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes ToString(true), so a segment repeat of 1 is written out. For example
            // MSH[1]-9.2.1 is stored, and TryParse restores field repeat 1 through its own
            // default.
            info.AddValue(HL7PathDataFormat, this.ToString());
        }

        /// <summary>
        /// True only when HL7Segment.IsSegmentValid accepts the segment, Field is at least 0, and
        /// SegmentRepeat, Repeat, Component and Subcomponent are all at least 1. Any "*" (0) or "x"
        /// (-1) marker, and any segment-only path (Field -1), makes it false.
        /// </summary>
        public bool IsValuePath
        {
            get
            {
                if (HL7Segment.IsSegmentValid(this.Segment))
                {
                    if (this.SegmentRepeat < 1)
                        return false;

                    if (this.Field < 0)
                    {
                        return false;
                    }
                    if (this.Repeat < 1)
                    {
                        return false;
                    }
                    if (this.Component < 1)
                    {
                        return false;
                    }
                    if (this.Subcomponent < 1)
                    {
                        return false;
                    }

                    return true;
                }
                return false;
            }
        }

        public bool IsRelativePath
        {
            get
            {
                // -1 comes only from an "[x]" qualifier, and only in the segment repeat or field
                // repeat slot.
                return this.SegmentRepeat == -1 || this.Repeat == -1;
            }
        }

        public bool IsEmpty()
        {
            // Only the segment name is checked; the numeric parts are ignored.
            return string.IsNullOrEmpty(segment);
        }

        /// <summary>
        /// Overwrites this instance in place; as the type is a struct, a call made on a copy (for
        /// example a value returned by a property) changes only that copy.
        /// </summary>
        public void Copy(HL7Path path)
        {
            Segment = path.Segment;
            SegmentRepeat = path.SegmentRepeat;
            Field = path.Field;
            Repeat = path.Repeat;
            Component = path.Component;
            Subcomponent = path.Subcomponent;
        }

        public bool IsSegmentPath
        {
            get
            {
                // Field -1 is what TryParse gives for "PID" or "PID-*" and what SegmentPath
                // builds.
                return this.SegmentRepeat > 0 && this.Field < 0;
            }
        }

        public bool IsFieldPath
        {
            get
            {
                // Any non-zero field, including the -1 segment marker, counts when component and
                // subcomponent are both 1; parsed "PID-3.1.1" gives true, while "PID-3.1" has
                // subcomponent 0 and gives false.
                switch (this.Field)
                {
                    case 0:
                        return false;
                    default:
                        if (this.Component == 1)
                        {
                            return this.Subcomponent == 1;
                        }
                        return false;
                }
            }
        }

        #region Properties

        public string Segment
        {
            get { return segment; }
            // A null value is stored as "", so the setter never leaves the segment null.
            set { segment = value ?? ""; }
        }

        public int SegmentRepeat
        {
            get { return segmentRepeat; }
            set { segmentRepeat = value; }
        }

        public int Field
        {
            get { return field; }
            set { field = value; }
        }

        public int Repeat
        {
            get { return repeat; }
            set { repeat = value; }
        }

        public int Component
        {
            get { return component; }
            set { component = value; }
        }

        public int Subcomponent
        {
            get { return subcomponent; }
            set { subcomponent = value; }
        }

        public HL7Path SegmentPath
        {
            get
            {
                // Field -1 marks this as a segment path; ToString prints e.g. "PID[1]-*".
                return new HL7Path(Segment, SegmentRepeat, -1, 0, 0, 0);
            }
        }

        /// <summary>
        /// Steps back at the lowest part greater than 1 and resets the parts below it to 1. For
        /// example PID-3[2].1.1 becomes PID-3[1].1.1, PID-3.1.1 becomes PID-2.1.1, and PID-1.1.1
        /// falls through to the two-argument constructor, which has field 0.
        /// </summary>
        public HL7Path PreviousPath
        {
            get
            {

                if (this.Subcomponent > 1)
                {
                    return new HL7Path(Segment, SegmentRepeat, Field, Repeat, Component, Subcomponent - 1);
                }
                else if (this.Component > 1)
                {
                    return new HL7Path(Segment, SegmentRepeat, Field, Repeat, Component - 1, 1);
                }
                else if (this.Repeat > 1)
                {
                    return new HL7Path(Segment, SegmentRepeat, Field, Repeat - 1, 1, 1);
                }
                else if (this.Field > 1)
                {
                    return new HL7Path(Segment, SegmentRepeat, Field - 1, 1, 1, 1);
                }
                else if (this.IsSegmentPath)
                {
                    // Only a segment-only path (positive segment repeat, Field below 0) has no
                    // predecessor.
                    throw new InvalidOperationException("No previous path");
                }
                else
                {
                    return new HL7Path(Segment, SegmentRepeat);
                }
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Keeps the field and a positive field repeat, turns zero or negative segment and field
        /// repeats into 1, and forces component and subcomponent to 1. For example PID[*]-3[x].2.4
        /// becomes PID[1]-3.1.1.
        /// </summary>
        public HL7Path StripRepeatsAndComponents()
        {
            if (this.IsSegmentPath)
            {
                // A segment path is reduced to repeat 1 with field 0.
                return new HL7Path(Segment, 1);
            }

            return new HL7Path(Segment, this.SegmentRepeat > 0 ? this.SegmentRepeat : 1,
             this.Field > 0 ? this.Field : 1,
             this.Repeat > 0 ? this.Repeat : 1,
             1, 1);
        }

        /// <summary>
        /// Replaces each 0 or negative part with 1 and keeps positive parts, so wildcards and
        /// relative markers become concrete first positions. For example parsed MSH[*]-9[*]
        /// (segment repeat, repeat, component and subcomponent all 0) becomes MSH[1]-9.1.1.
        /// </summary>
        public HL7Path StripRepeats()
        {
            if (!this.IsEmpty())
            {
                if (this.IsSegmentPath)
                {
                    return new HL7Path(this.Segment, 1);
                }

                return new HL7Path(this.Segment, this.SegmentRepeat > 0 ? this.SegmentRepeat : 1,
                                                 this.Field > 0 ? this.Field : 1,
                                                 this.Repeat > 0 ? this.Repeat : 1,
                                                 this.Component > 0 ? this.Component : 1, 
                                                 this.Subcomponent > 0 ? this.Subcomponent : 1);
            }
            return HL7Path.Empty;
        }

        /// <summary>
        /// Orders by segment name (ordinal, ignoring case) and then by segment repeat, field,
        /// repeat, component and subcomponent in turn, using each numeric difference as the result.
        /// The -1 and 0 markers therefore sort before concrete positions.
        /// </summary>
        public int CompareTo(HL7Path path)
        {
            int i;
            if ((i = string.Compare(Segment, path.Segment, StringComparison.OrdinalIgnoreCase)) == 0)
            {
                if ((i = SegmentRepeat - path.SegmentRepeat) == 0)
                {
                    if ((i = Field - path.Field) == 0)
                    {
                        if ((i = Repeat - path.Repeat) == 0)
                        {
                            if ((i = Component - path.Component) == 0)
                            {
                                if ((i = Subcomponent - path.Subcomponent) == 0)
                                {
                                    return 0;
                                }
                            }
                        }
                    }
                }
            }

            return i;
        }

        /// <summary>
        /// e.g., MSH[x]-9[1].2.1, MSH[*]-9[*].1.1.
        /// 
        /// IsValidSegment(segment) ? segment [{SegQualifier}]	
        /// { - {Field} ? [{Qualifier}] .{Component} ? .{Subcomponent}?}
        /// </summary>
        public override string ToString()
        {
            return ToString(true);
        }

        /// <summary>
        /// A segment repeat of 0 prints "[*]" and -1 prints "[x]"; values above 1 are always
        /// printed, and 1 is printed only when fullyQualifiedSegmentRepeat is set. Field repeats
        /// follow the same rule with fullyQualifyFieldRepeats. For MSH, repeat 1, field 9, repeat
        /// 1, component 2, subcomponent 1, ToString(true) gives "MSH[1]-9.2.1" and ToString(false)
        /// gives "MSH-9.2.1".
        /// </summary>
        public string ToString(bool fullyQualifiedSegmentRepeat, bool fullyQualifyFieldRepeats = false)
        {
            // The whole-message marker ignores every numeric part.
            if (this.Segment == "***")
            {
                return this.Segment;
            }

            StringBuilder path = new StringBuilder().Append(this.Segment);
            switch (this.SegmentRepeat)
            {
                case 0:
                    path.AppendFormat("[*]");
                    break;
                default:
                    if (this.SegmentRepeat == -1)
                        path.Append("[x]");
                    else if (this.SegmentRepeat > 1 ||
                       (fullyQualifiedSegmentRepeat && this.SegmentRepeat > 0))
                        path.AppendFormat("[{0}]", this.SegmentRepeat);
                    break;
            }

            // A segment-only path ends with "-*", which TryParse reads back as field -1.
            if (this.Field == -1)
            {
                path.AppendFormat("-*");
                return path.ToString();
            }
            else
                path.AppendFormat("-{0}", this.Field);

            // Field 0 prints as "-0" with nothing after it, whatever the lower parts hold.
            if (this.Field == 0)
                return path.ToString();

            if (this.Repeat == -1)
                path.Append("[x]");
            else if (this.Repeat == 0)
                path.Append("[*]");
            else if (this.Repeat > 1 || (this.Repeat > 0 && fullyQualifyFieldRepeats))
                path.Append('[').Append(this.Repeat).Append(']');

            // Each trailing 0 ends the text, so a 0 component also hides the subcomponent.
            if (this.Component == 0)
                return path.ToString();

            path.Append('.').Append(this.Component);

            if (this.Subcomponent == 0)
                return path.ToString();

            path.Append('.').Append(this.Subcomponent);

            return path.ToString();

        }

        /// <summary>
        /// Both operators and Equals(object) end up in the typed Equals below.
        /// </summary>
        public static bool operator ==(HL7Path hp1, HL7Path hp2)
        {
            return hp1.Equals( hp2);
        }

        public static bool operator !=(HL7Path hp1, HL7Path hp2)
        {
            return !(hp1 == hp2);
        }

        public override bool Equals(object obj)
        {
            return obj is HL7Path ? this == (HL7Path)obj : false;
        }

        public bool Equals(HL7Path path)
        {
            // Segment names match regardless of case, so "pid" equals "PID"; this agrees with
            // CompareTo and with the case-insensitive hash.
            if (string.Compare(Segment, path.Segment, StringComparison.OrdinalIgnoreCase) == 0)
            {
                int segRep = SegmentRepeat, otherSegRep = path.SegmentRepeat;

                if (segRep == otherSegRep)
                {
                    if (Field == path.Field)
                    {
                        if (Repeat == path.Repeat)
                        {
                            if (Component == path.Component)
                            {
                                return Subcomponent == path.Subcomponent;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // Shifts the numeric parts into overlapping high bits and wraps on overflow;
                // colliding hashes only cost lookup speed, since Equals decides equality.
                int hash = (Subcomponent << 28) + (Component << 24) + (Repeat << 20) + (Field << 14) + (SegmentRepeat << 10);
                // A default(HL7Path) skips the constructors and setter, so its segment field can
                // still be null here.
                if (Segment != null)
                    hash += StringComparer.OrdinalIgnoreCase.GetHashCode(Segment);

                return hash;

            }
        }

        /// <summary>
        /// Outcome of _checkForBrackets for one path piece.
        /// </summary>
        private enum BracketResultType
        {
            InvalidBrackets,
            BracketsFound,
            NoBrackets
        }

        /// <summary>
        /// Parses "SEG[rep]-field[rep].component.subcomponent". The locals start at the values an
        /// early exit leaves, and the finally block builds path from them on every exit, so a false
        /// result still gives a partly filled path. For example "PID[2]-5[3].1" yields PID, 2, 5,
        /// 3, 1, 0, which prints as "PID[2]-5[3].1".
        /// </summary>
        public static bool TryParse(string s, out HL7Path path)
        {
            string segment = "MSH";
            int segmentRepeat = 1;
            int field = 1;
            int repeat = 1;
            int component = 0;
            int subcomponent = 0;

            try
            {
                if (string.IsNullOrEmpty(s))
                {
                    // These assignments make the out value equal Empty.
                    segment = string.Empty; component = subcomponent = 1; return false;
                }

                // More than one hyphen in the text makes the parse fail.
                var splits = s.Trim().Split(new[] { '-' });
                if (splits.Length < 1 || splits.Length > 2)
                    return false;

                var bracketResult = _checkForBrackets(splits[0]);
                if (bracketResult == BracketResultType.InvalidBrackets)
                    return false;

                if (bracketResult == BracketResultType.BracketsFound)
                {
                    // Exactly one bracket pair splits into three pieces: the name, the qualifier
                    // and the rest.
                    var segmentWithBraces = splits[0].Split(HL7Path.BracketDelimiters);
                    if (segmentWithBraces.Length != 3)
                        return false;

                    segment = segmentWithBraces[0];
                    // "*" gives 0, "x" or "X" gives -1, and any other qualifier must be a
                    // non-negative integer, so "PID[0]" also gives 0, the same as "PID[*]".
                    switch (segmentWithBraces[1])
                    {
                        case "*":
                            segmentRepeat = 0;
                            break;
                        case "x":
                        case "X":
                            segmentRepeat = -1;
                            break;
                        default:
                            if (!int.TryParse(segmentWithBraces[1], out segmentRepeat) || segmentRepeat < 0)
                                return false;
                            break;
                    }
                }
                else
                    segment = splits[0];

                // Rejects the segment only when IsSegmentValid refuses it, it is not three
                // characters long and it is not empty. Every three-character name passes, and so
                // does an empty name such as in "-3". On rejection the out value falls back to
                // MSH.
                if (!HL7Segment.IsSegmentValid(segment) && segment.Length != 3 && !string.IsNullOrEmpty(segment))
                {
                    segment = "MSH";
                    return false;
                }

                if (splits.Length > 1)
                {
                    // The text after the hyphen holds up to three dot-separated pieces: field with
                    // optional repeat, component and subcomponent.
                    splits = splits[1].Split(new[] { '.' });
                    if (splits.Length < 1 || splits.Length > 3)
                        return false;

                    bracketResult = _checkForBrackets(splits[0]);
                    if (bracketResult == BracketResultType.InvalidBrackets)
                        return false;

                    // Empty pieces are dropped, so "3[2]" gives "3" and "2", while "3[]" gives
                    // only "3".
                    var fieldSplits = splits[0].Split(HL7Path.BracketDelimiters, StringSplitOptions.RemoveEmptyEntries);
                    if (fieldSplits.Length < 1 || fieldSplits.Length > 2)
                        return false;

                    var fieldCheck = fieldSplits[0];
                    // A "*" field returns at once with field -1, repeat 0 and component and
                    // subcomponent still 0; any component text after it is not read.
                    if (fieldCheck == "*")
                    {
                        field = -1;
                        repeat = 0;
                        return true;
                    }
                    else if (!int.TryParse(fieldCheck, out field) || field < 0)
                        return false;

                    // Field 0 forces repeat, component and subcomponent to 1, and the field repeat
                    // qualifier is then skipped below.
                    if (field == 0)
                    {
                        repeat = 1;
                        component = 1;
                        subcomponent = 1;

                    }

                    if (field != 0 && fieldSplits.Length > 1)
                    {
                        var repCheck = fieldSplits[1];
                        switch (repCheck)
                        {
                            // "[*]" also clears component and subcomponent, though a component
                            // given later sets them again.
                            case "*":
                                repeat = 0;
                                component = 0;
                                subcomponent = 0;
                                break;
                            case "x":
                            case "X":
                                repeat = -1;
                                break;
                            default:
                                // Field repeats must be at least 1; unlike segment repeats, "[0]"
                                // is rejected here.
                                if (!int.TryParse(fieldSplits[1], out repeat) || repeat < 1)
                                    return false;
                                break;
                        }
                    }

                    if (splits.Length > 1)
                    {
                        var compCheck = splits[1];
                        // A "*" component clears both component and subcomponent.
                        if (compCheck == "*")
                        {
                            component = 0;
                            subcomponent = 0;
                        }
                        else if (!int.TryParse(splits[1], out component) || component < 1)
                            return false;

                        if (splits.Length > 2)
                        {
                            var subCompCheck = splits[2];
                            if (subCompCheck == "*")
                            {
                                subcomponent = 0;
                            }
                            else if (!int.TryParse(splits[2], out subcomponent) || subcomponent < 1)
                                return false;
                        }
                    }
                }
                else
                {
                    // With no hyphen the path names a whole segment: field -1 with the other parts
                    // 1. "***" instead gets field 1, which makes it equal MessagePath.
                    repeat = component = subcomponent = 1;
                    field = segment == "***" ? 1 : -1;
                }

                return true;
            }
            finally
            {
                // Runs on every return, and also when an exception escapes.
                path = new HL7Path(segment, segmentRepeat, field, repeat, component, subcomponent);
            }
        }

        /// <summary>
        /// Returns true as soon as one pattern has the same segment name (ignoring case) and every
        /// positive pattern part equals the path's part; pattern parts that are 0 or negative match
        /// anything. For example parsed "PID[*]-3[*]" (0, 3, 0, 0, 0) matches PID[2]-3[4].1.2. The
        /// segment name is compared literally, and an empty pattern list returns false.
        /// </summary>
        public  static bool WildCardCompare(HL7Path path, IEnumerable<HL7Path> wildCardPaths)
        {
            foreach (HL7Path fullWildPath in wildCardPaths)
            {
                int i;
                if ((i = string.Compare(path.Segment, fullWildPath.Segment, StringComparison.OrdinalIgnoreCase)) == 0)
                {
                    int segRep;
                    if ((segRep = fullWildPath.SegmentRepeat) > 0)
                    {
                        if (path.SegmentRepeat != fullWildPath.SegmentRepeat)
                            continue;
                    }
                    if ((fullWildPath.Field > 0 && path.Field != fullWildPath.Field)
                        || (fullWildPath.Repeat > 0 && path.Repeat != fullWildPath.Repeat))
                        continue;

                    if (fullWildPath.Component > 0)
                    {
                        if (path.Component != fullWildPath.Component)
                            continue;
                    }

                    if (fullWildPath.Subcomponent > 0)
                    {
                        if (path.Subcomponent != fullWildPath.Subcomponent)
                            continue;
                    }

                    return true;
                }
            }

            return false;
        }

        private static HL7Path.BracketResultType _checkForBrackets(string fieldPath)
        {
            // 0 means no bracket has been seen yet, 1 means '[' is open and 2 means the pair is
            // closed.
            int bracketCount = 0; Char c; int i;
            for (i = 0; i < fieldPath.Length; ++i)
            {
                c = fieldPath[i];
                switch (c)
                {
                    case '[':
                        // A second '[', open or after a closed pair, makes the piece invalid.
                        if (bracketCount > 0)
                            return BracketResultType.InvalidBrackets;
                        else
                            bracketCount++; // 1 = expecting ]; 2 = closed ]
                        break;
                    case ']':
                        // A ']' with no open '[' or after a closed pair makes the piece invalid.
                        if (bracketCount != 1)
                            return BracketResultType.InvalidBrackets;
                        else
                            bracketCount++;
                        break;
                }
            }


            if (bracketCount == 0)
                return BracketResultType.NoBrackets;

            if (bracketCount == 2)
                return BracketResultType.BracketsFound;

            // Only a count of 1, an unclosed '[' such as "3[2", is left here.
            return BracketResultType.InvalidBrackets;
        }

        #region Parser/Formatter

        /// <summary>
        /// Parse has the same effect as the string constructor: it throws when TryParse fails.
        /// </summary>
        public static HL7Path Parse(string s)
        {
            HL7Path path;
            if (!HL7Path.TryParse(s, out path))
                throw new Exception(string.Format("Invalid HL7 path {0}", s));

            return path;
        }
        #endregion

        #region DataState Serialization

        /// <summary>
        /// The getter omits a segment repeat of 1 through ToString(false). The setter replaces this
        /// instance with TryParse's result even when parsing fails.
        /// </summary>
        public string HL7PathString { get { return this.ToString(false); } set { HL7Path.TryParse(value, out this); } }

        #endregion
        #endregion;
    }
}
