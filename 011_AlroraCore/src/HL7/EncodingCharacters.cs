/*
 * Holds a set of HL7 delimiter characters and uses it to escape, unescape and re-encode values.
 * The set is the field, component, repeat, escape and subcomponent characters, an optional
 * truncation character and a segment terminator. Create reads the set from the characters right
 * after an MSH tag. It returns the shared readonly Default when they match the standard set, and
 * otherwise a new instance whose setters build the matching escape strings. Each delimiter setter
 * clears the cached separator array and MSH-2 text, which are rebuilt lazily on the next read.
 * EscapeValue and AddEscaped turn delimiters and control characters into escape sequences,
 * UnescapeValue reverses them, and ChangeEncoding moves an escaped value from one set to another.
 */
using System;
using System.Text;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// The characters can change only through internal setters. When the instance is readonly, any
    /// setter given a value different from the current one throws.
    /// </summary>
    public class EncodingCharacters
    {
        /// <summary>
        /// Zero means no truncation character is set; Separators, MSH_02, AddEscaped and the
        /// setters all test for 0.
        /// </summary>
        private char truncationCharacter;
        /// <summary>
        /// Holds escape + 'L' + escape while a truncation character is set, and null otherwise.
        /// </summary>
        private string escapedTruncation;
        /// <summary>
        /// Built lazily by Separators and set back to null by each delimiter setter, so it is
        /// rebuilt with the new characters.
        /// </summary>
        private char[] separators = null;
        private bool isReadonly = false;
        /// <summary>
        /// Create returns this shared instance for a standard MSH header. Its setters throw on any
        /// new value, so a caller that needs different characters must take a Copy first.
        /// </summary>
        public static readonly EncodingCharacters Default = new EncodingCharacters(true);

        /// <summary>
        /// The initializers give every new instance the standard delimiters. The char constructor
        /// relies on this, because each setter returns at once when the value is unchanged.
        /// </summary>
        private char component = '^';
        private char escape = '\\';
        private char field = '|';
        private char repeat = '~';
        private char subcomponent = '&';
        private char endOfSegment = '\r';
        /// <summary>
        /// These are preset for the standard escape character; the setters recompute them once the
        /// escape or a delimiter changes.
        /// </summary>
        private string escapedComponent = @"\S\";
        private string escapedField = @"\F\";
        private string escapedRepeat = @"\R\";
        private string escapedEscape = @"\E\";
        private string escapedSubcomponent = @"\T\";
        /// <summary>
        /// Makes an instance with the standard set; passing true makes it readonly, as Default is.
        /// </summary>
        public EncodingCharacters(bool isReadonly = false)
        {
            this.IsReadonly = isReadonly;
        }

        public bool IsReadonly
        {
            get { return isReadonly; }
            private set { isReadonly = value; }
        }

        /// <summary>
        /// Assigns through the property setters, so each character is validated and its escape
        /// string is rebuilt. The Escape setter rebuilds every escape string, so they all end up
        /// formed with the given escape character.
        /// </summary>
        public EncodingCharacters(char field, char repeat = '~', char component = '^', char subcomponent = '&', char escape = '\\', char endOfSegment='\r')
        {
            this.Field = field;
            this.Repeat = repeat;
            this.Component = component;
            this.Subcomponent = subcomponent;
            this.Escape = escape;
            this.EndOfSegment = endOfSegment;
        }

        /// <summary>
        /// Reads the delimiters from data, with startOfMsh pointing at the 'M' of an MSH tag, as
        /// FindMshStartOffset returns. The character after "MSH" is the field separator. The
        /// following characters, until the field separator recurs, fill component, repeat, escape,
        /// subcomponent and truncation in that order, and any not read keep the standard value.
        /// offsetToEndofMSH3 gets the index just past the separator that closes the encoding
        /// characters. offsetToEndOfSegment gets the index of the segment terminator, or the last
        /// index of data if none is found.
        /// </summary>
        public static EncodingCharacters Create(string data, int startOfMsh, out int offsetToEndofMSH3, out int offsetToEndOfSegment)
        {
            offsetToEndofMSH3 = 0;
            // This stays at the last index when no control character follows the encoding
            // characters.
            offsetToEndOfSegment = data.Length - 1;
            char field, repeat, component, subcomponent, escape, endOfSegment;
            repeat = Default.Repeat;
            component = Default.Component;
            subcomponent = Default.Subcomponent;
            escape = Default.Escape;
            endOfSegment = Default.EndOfSegment;
            // Zero marks that no truncation character was found.
            char truncation = (char)0;
            // Skips "MSH"; for "MSH|^~\&|" with startOfMsh 0, i is 3 and the field separator is
            // '|'.
            int i = startOfMsh + 3;
            char ec = data[i];
            field = ec;
            try
            {
                char c;
                ++i;
                // Each nested test reads one more character and stops at the first field
                // separator. Tracing "MSH|^~\&|": '^' is at 4, '~' at 5, '\' at 6, '&' at 7, and
                // then '|' at 8 ends the run with no truncation character.
                if ((c = data[i]) != ec)
                {
                    component = c;
                    ++i;
                    if ((c = data[i]) != ec)
                    {
                        repeat = c;
                        ++i;
                        if ((c = data[i]) != ec)
                        {
                            escape = c;
                            ++i;
                            if ((c = data[i]) != ec)
                            {
                                subcomponent = c;
                                ++i;
                                if ((c = data[i]) != ec)
                                {
                                    truncation = c;
                                }
                            }
                        }
                    }
                }
                // After a truncation character is read, the field separator must appear at one of
                // the next two positions or the set is rejected. This exception is caught below
                // and rethrown with the header text. On success, i sits on the closing separator.
                if (c != ec && data[++i] != ec && data[++i] != ec)
                    throw new Exception("Invalid encoding characters");
                // For "MSH|^~\&|" this is 9, the first character of MSH-3.
                offsetToEndofMSH3 = ++i;
                // The first control character other than a tab after the encoding field is taken as
                // the segment terminator, so a message using "\n" is handled as well as one using "\r".
                while (i < data.Length)
                {
                    c = data[i];
                    if (char.IsControl(c) && c != '\t')
                    {
                        endOfSegment = c;
                        offsetToEndOfSegment = i;
                        break;
                    }
                    i++;
                }
            }
            catch (Exception)
            {
                // Any failure inside the try, including an index past the end of data, is rethrown
                // with the header text read so far.
                throw new Exception(string.Format("Invalid encoding characters found {0}", data.Substring(startOfMsh, i - startOfMsh)));
            }
            // A standard set without a truncation character yields the shared readonly Default
            // rather than a new object, so the result of Create may not accept changes.
            if (field == Default.Field
                && component == Default.Component
                && repeat == Default.Repeat
                && subcomponent == Default.Subcomponent
                && escape == Default.Escape
                && endOfSegment == Default.EndOfSegment)
            {
                if (truncation == 0)
                {
                    return Default;
                }
            }
            // A non-standard set, or a standard set with a truncation character, gets a writable
            // instance. The truncation character is set after construction, so its escape string
            // uses the final escape character.
            var ret = new EncodingCharacters(field, repeat, component, subcomponent, escape, endOfSegment);
            if (truncation != 0)
                ret.TruncationCharacter = truncation;
            return ret;
        }

        /// <summary>
        /// Builds a writable instance with the same characters, even when this one is readonly, as
        /// Default is.
        /// </summary>
        public EncodingCharacters Copy()
        {
            var ret = new EncodingCharacters(field, repeat, component, subcomponent, escape, endOfSegment);
            if (truncationCharacter != 0)
            ret.TruncationCharacter = truncationCharacter;
            return ret;
        }

        /// <summary>
        /// Returns the index of the first "MSH" followed by a character that is not a letter or
        /// digit, or -1 if there is none. For "xxMSH|^" it returns 2, while "MSHA|" is skipped. The
        /// loop bound requires at least one more character after the one following "MSH".
        /// </summary>
        public static int FindMshStartOffset(string data)
        {
            const char M = 'M';
            const char S = 'S';
            const char H = 'H';

            int i = 0;
            while (i + 4 < data.Length)
            {
                if (data[i] == M)
                    if (data[i + 1] == S)
                        if (data[i + 2] == H)
                            if (!char.IsLetterOrDigit(data[i + 3]))
                                return i;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Matches only another EncodingCharacters with the same seven characters. IsReadonly is
        /// not compared, so Default equals a Copy of it.
        /// </summary>
        public override bool Equals(object obj)
        {
            var rhs = obj as EncodingCharacters;
            if (rhs != null)
                return this.Equals(rhs);
            return false;
        }

        public bool Equals(EncodingCharacters rhs)
        {
            return (field == rhs.field
                && repeat == rhs.repeat
                && component == rhs.component
                && subcomponent == rhs.subcomponent
                && escape == rhs.escape
                && endOfSegment == rhs.endOfSegment
                && truncationCharacter == rhs.truncationCharacter
                );
        }

        /// <summary>
        /// The hash is built only from characters that Equals compares, so equal instances hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = (subcomponent << 28) + (component << 24) + (repeat << 20) + (field << 14) + (repeat << 10) + endOfSegment + truncationCharacter;
            return hash;
        }

        /// <summary>
        /// Holds field, component, repeat, escape and subcomponent, plus the truncation character
        /// when one is set; the segment terminator is not included.
        /// </summary>
        private char[] Separators
        {
            get
            {
                if (separators == null)
                {
                    if (truncationCharacter == 0)
                    {
                        separators = new char[5];
                    }
                    else
                    {
                        separators = new char[6];
                        separators[5] = truncationCharacter;
                    }
                    separators[0] = field;
                    separators[1] = component;
                    separators[2] = repeat;
                    separators[3] = escape;
                    separators[4] = subcomponent;
                }
                return separators;
            }
        }

        /// <summary>
        /// Returns true when val holds any delimiter or the set truncation character; null or empty
        /// gives false. Unlike RequiresEscaping, this does not check for control characters.
        /// </summary>
        public bool ContainsSeparator(string val)
        {
            if (string.IsNullOrEmpty(val))
                return false;

            return val.IndexOfAny(Separators) >= 0;
        }

        /// <summary>
        /// The delimiter setters share one pattern. An unchanged value returns before the readonly
        /// check, so assigning Default its own characters does not throw. Letters, digits and
        /// whitespace are rejected. Otherwise the caches are cleared and the matching escape string
        /// is rebuilt.
        /// </summary>
        public char Field
        {
            get { return field; }
            internal set
            {
                if (field == value)
                    return;

                if (IsReadonly)
                    throw new Exception("Cannot modify readonly instance of EncodingCharacters");

                if (char.IsLetterOrDigit(value) || char.IsWhiteSpace(value))
                    throw new Exception(string.Format("'{0}' Invalid Field Encoding Character", value));

                field = value;

                // reset the arrays so we regen all characters
                encodingHierarchy = null;
                separators = null;

                // Rather than invalidate the escape, let's just recompute it
                escapedField = escape == Default.Escape ? Default.EscapedField : (string.Format("{0}{1}{0}", escape, "F"));
            }
        }
        /// <summary>
        /// This setter has no validation and clears no cache, since neither Separators nor MSH_02
        /// contains the terminator.
        /// </summary>
        public char EndOfSegment
        {
            get { return endOfSegment; }
            internal set
            {
                if (endOfSegment == value)
                    return;

                if (IsReadonly)
                    throw new Exception("Cannot modify readonly instance of EncodingCharacters");

                endOfSegment = value;
            }
        }
        public char Component
        {
            get { return component; }
            internal set
            {
                if (component == value)
                    return;

                if (IsReadonly)
                    throw new Exception("Cannot modify readonly instance of EncodingCharacters");

                if (char.IsLetterOrDigit(value) || char.IsWhiteSpace(value))
                    throw new Exception(string.Format("'{0}' Invalid Component Encoding Character", value));

                component = value;

                // reset the arrays so we regen all characters
                encodingHierarchy = null;
                separators = null;

                // Rather than invalidate the escape, let's just recompute it
                escapedComponent = escape == Default.Escape ? Default.EscapedComponent : (string.Format("{0}{1}{0}", escape, "S"));
            }
        }
        public char Repeat
        {
            get { return repeat; }
            internal set
            {
                if (repeat == value)
                    return;

                if (IsReadonly)
                    throw new Exception("Cannot modify readonly instance of EncodingCharacters");

                if (char.IsLetterOrDigit(value) || char.IsWhiteSpace(value))
                    throw new Exception(string.Format("'{0}' Invalid Repeat Encoding Character", value));

                repeat = value;

                // reset the arrays so we regen all characters
                encodingHierarchy = null;
                separators = null;

                // With the standard escape the shared Default string is reused; otherwise the
                // sequence is escape, 'R', escape, for example "#R#" for escape '#'.
                escapedRepeat = escape == Default.Escape ? Default.EscapedRepeat : (string.Format("{0}{1}{0}", escape, "R"));
            }
        }
        public char Subcomponent
        {
            get { return subcomponent; }
            internal set
            {
                if (subcomponent == value)
                    return;

                if (IsReadonly)
                    throw new Exception("Cannot modify readonly instance of EncodingCharacters");

                if (char.IsLetterOrDigit(value) || char.IsWhiteSpace(value))
                    throw new Exception(string.Format("'{0}' Invalid SubComponent Encoding Character", value));

                subcomponent = value;

                // reset the arrays so we regen all characters
                encodingHierarchy = null;
                separators = null;

                escapedSubcomponent = escape == Default.Escape ? Default.EscapedSubcomponent : (string.Format("{0}{1}{0}", escape, "T"));
            }
        }

        /// <summary>
        /// Zero clears the truncation character and its escape string; any other value must pass
        /// the same character checks as the delimiters.
        /// </summary>
        public char TruncationCharacter
        {
            get { return truncationCharacter; }
            internal set
            {
                if (truncationCharacter == value)
                    return;

                if (IsReadonly)
                    throw new Exception("Cannot modify readonly instance of EncodingCharacters");

                if (value != (char)0 && (char.IsLetterOrDigit(value) || char.IsWhiteSpace(value)))
                    throw new Exception(string.Format("'{0}' Invalid Truncation Encoding Character", value));

                truncationCharacter = value;
                // reset the arrays so we regen all characters
                encodingHierarchy = null;
                separators = null;

                // The string is formed with the current escape character, and the Escape setter
                // rebuilds it when the escape changes.
                escapedTruncation = truncationCharacter == (char)0 ? null : (string.Format("{0}{1}{0}", escape, "L"));
            }
        }
        /// <summary>
        /// For example, escape '#' gives "#E#", "#F#", "#R#", "#S#" and "#T#", plus "#L#" when a
        /// truncation character is set.
        /// </summary>
        public char Escape
        {
            get { return escape; }
            internal set
            {
                if (escape == value)
                    return;

                if (IsReadonly)
                    throw new Exception("Cannot modify readonly instance of EncodingCharacters");

                if (char.IsLetterOrDigit(value) || char.IsWhiteSpace(value))
                    throw new Exception(string.Format("'{0}' Invalid Escape Encoding Character", value));

                escape = value;

                encodingHierarchy = null;
                separators = null;

                // Rather than invalidate the escape, let's just recompute it
                escapedEscape = escape == Default.Escape ? Default.EscapedEscape : (string.Format("{0}{1}{0}", escape, "E"));

                // The other escape strings are rebuilt here, since reassigning a delimiter its
                // own value would return at once.
                escapedField = string.Format("{0}{1}{0}", escape, "F");
                escapedRepeat = string.Format("{0}{1}{0}", escape, "R");
                escapedComponent = string.Format("{0}{1}{0}", escape, "S");
                escapedSubcomponent = string.Format("{0}{1}{0}", escape, "T");
                escapedTruncation = truncationCharacter == (char)0 ? null : (string.Format("{0}{1}{0}", escape, "L"));
            }
        }
        public string EscapedField
        {
            get 
            {
                return escapedField;
            }
        }
        public string EscapedComponent
        {
            get
            {
                return escapedComponent;
            }
        }
        public string EscapedSubcomponent
        {
            get
            {
                return escapedSubcomponent;
            }
        }
        public string EscapedRepeat
        {
            get
            {
                return escapedRepeat;
            }
        }
        public string EscapedEscape
        {
            get
            {
                return escapedEscape;
            }
        }
        /// <summary>
        /// Rewrites val, escaped under this set, into the same content escaped under newEncoding.
        /// Each one-letter F, S, E, T or R sequence is decoded to this set's character and passed
        /// to newEncoding.AddEscaped, so it is escaped again only if that character is special in
        /// the new set. For example, "\F\" moved to a set whose field separator is '!' becomes a
        /// plain '|'.
        /// </summary>
        public string ChangeEncoding(string val, EncodingCharacters newEncoding)
        {
            var sb = new StringBuilder(val.Length * 2);

            int i = 0;
            while (i < val.Length)
            {
                char c;
                if ((c = val[i]) == escape)
                {
                    // ESC sequence - ESC code ESC
                    int j = i + 1;
                    // This finds the closing escape; j equal to val.Length means the sequence is
                    // never closed.
                    while (j < val.Length && val[j] != escape)
                        j++;

                    if (j < val.Length)
                    {
                        var ofs = j - i;
                        // An ofs of 2 means exactly one code letter sits between the escapes.
                        if (ofs == 2)
                        {
                            switch (val[i + 1])
                            {
                                case 'F':
                                    newEncoding.AddEscaped(sb, field);
                                    i = j + 1;
                                    continue;
                                case 'S':
                                    newEncoding.AddEscaped(sb, component);
                                    i = j + 1;
                                    continue;
                                case 'E':
                                    newEncoding.AddEscaped(sb, escape);
                                    i = j + 1;
                                    continue;
                                case 'T':
                                    newEncoding.AddEscaped(sb, subcomponent);
                                    i = j + 1;
                                    continue;
                                case 'R':
                                    newEncoding.AddEscaped(sb, repeat);
                                    i = j + 1;
                                    continue;
                            }
                        }
                        // XYZ escape sequence
                        sb.Append(newEncoding.escape);
                        // Other sequences, such as \X0D\ or \L\, keep their code but take the new
                        // escape character. Each inner character still passes through AddEscaped
                        // in case it is a delimiter of the new set.
                        for (int k = i + 1; k < j; k++)
                        {
                            newEncoding.AddEscaped(sb, val[k]);
                        }
                        sb.Append(newEncoding.escape);
                        i = j + 1;
                        continue;
                    }
                    else
                    {
                        // sequence never completed so use as is!
                        sb.Append(newEncoding.escape);
                        // Only the opening escape is consumed; the characters after it are
                        // processed as ordinary text.
                        i++;
                        continue;
                    }
                }

                // A character outside any sequence is escaped if it is special in the new set.
                newEncoding.AddEscaped(sb, val[i]);
                i++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns true for any of the five delimiters or the truncation character; the segment
        /// terminator is not counted.
        /// </summary>
        public bool IsEncodingCharacter(char c)
        {
            if (c == field
                || c == component
                || c == repeat
                || c == escape
                || c == subcomponent
                || c == truncationCharacter)
                return true;
            return false;
        }

        /// <summary>
        /// This is an encoding-free quick test that returns false only when every character is a
        /// letter, digit or space; empty gives false. A true result only means some character is
        /// neither, and RequiresEscaping gives the exact answer for a given set.
        /// </summary>
        public static bool MayNeedEscaping(string value)
        {
            string svalue = value;
            foreach (char c in svalue)
            {
                if (char.IsLetterOrDigit(c))
                    continue;
                if (c == ' ')
                    continue;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true exactly when EscapeValue would change the value: any delimiter, the
        /// truncation character, or a control character other than tab.
        /// </summary>
        public bool RequiresEscaping(string value)
        {
            string svalue = value;
            foreach (char c in svalue)
            {
                if (c == field)
                {
                    return true;
                }
                if (c == component)
                {
                    return true;
                }
                if (c == subcomponent)
                {
                    return true;
                }
                if (c == repeat)
                {
                    return true;
                }
                if (c == escape)
                {
                    return true;
                }
                if (c == truncationCharacter)
                {
                    return true;
                }
                if (char.IsControl(c))
                {
                    if (c != '\t')
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Null or empty gives an empty string. With the standard set, "A|B\r" becomes
        /// "A\F\B\X0D\".
        /// </summary>
        public string EscapeValue(string val)
        {
            if (string.IsNullOrEmpty(val))
                return string.Empty;

            var sb = new StringBuilder(val.Length + val.Length / 2);
            foreach (char c in val)
            {
                AddEscaped(sb, c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends c, or its escape sequence, to sb. Delimiters map to their stored escape strings.
        /// The truncation test is skipped when none is set, so NUL falls to the control branch.
        /// Control characters other than tab become escape, 'X', uppercase hex digits, escape; for
        /// example '\n' gives "\X0A\".
        /// </summary>
        private void AddEscaped(StringBuilder sb, char c)
        {
            if (c == field)
            {
                sb.Append(escapedField);
                return;
            }
            if (c == component)
            {
                sb.Append(escapedComponent);
                return;
            }
            if (c == subcomponent)
            {
                sb.Append(escapedSubcomponent);
                return;
            }
            if (c == repeat)
            {
                sb.Append(escapedRepeat);
                return;
            }
            if (c == escape)
            {
                sb.Append(escapedEscape);
                return;
            }
            if (c == truncationCharacter)
            {
                if (c != 0)
                {
                    sb.Append(escapedTruncation);
                    return;
                }
            }
            if (char.IsControl(c))
            {
                if (c != '\t')
                {
                    sb.Append(escape);
                    sb.Append('X');
                    // "X2" pads to at least two hex digits, so code 7 gives "07".
                    uint x = c;
                    sb.Append(x.ToString("X2"));
                    sb.Append(escape);
                    return;
                }
            }
            sb.Append(c);
        }

        /// <summary>
        /// Decodes the whole string through the ranged overload.
        /// </summary>
        public string UnescapeValue(string val)
        {
            return UnescapeValue(val, 0, val.Length);
        }

        /// <summary>
        /// Decodes count characters of message starting at offset. Recognised sequences become
        /// their characters, and an unknown or malformed one is copied as written. An unclosed
        /// sequence ends decoding, with the rest copied raw. Control characters other than tab in
        /// the text itself are dropped, while those produced by \X sequences are kept. A count of 0
        /// or less gives an empty string.
        /// </summary>
        public string UnescapeValue(string message, int offset, int count)
        {
            if (count <= 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder(count);
            int end = offset + count;

            for (int i = offset; i < end; i++)
            {
                char c;
                if ((c = message[i]) == escape)
                {
                    int j;
                    // An escape as the last character of the range has no code after it, so it
                    // falls through and is copied as a literal.
                    if ((j = i + 1) < end)
                    {
                        char p = message[j];
                        // The closing escape is searched only within the given range, so a
                        // sequence never ends past offset+count.
                        int k = message.IndexOf(escape, j, end - j);
                        if (k < 0)
                        {
                            // No closing escape: the rest of the range is copied unchanged and
                            // decoding stops.
                            sb.Append(message, i, end - i);
                            return sb.ToString();
                        }

                        // m is the length of the code between the escapes, for example 1 for "\F\"
                        // and 5 for "\X0D0A\".
                        int m = k - i - 1;
                        // Records the length so each case can signal "not decoded" by appending
                        // nothing.
                        int initialLen = sb.Length;
                        switch (p)
                        {
                            case 'E':   // \E\ is the escape character
                                if (m == 1)
                                    sb.Append(escape);
                                break;

                            case 'F':   // \F\ is the escaped field Separator
                                if (m == 1)
                                    sb.Append(field);
                                break;

                            case 'S':   // \S\ is the escaped component Separator
                                if (m == 1)
                                    sb.Append(component);
                                break;

                            case 'T':   // \T\ is the escaped subcomponent Separator
                                if (m == 1)
                                    sb.Append(subcomponent);
                                break;

                            case 'R':   // \R\ is the escaped repeat Separator
                                if (m == 1)
                                    sb.Append(repeat);
                                break;

                            case 'L':   // \L\ is the truncation character
                                if (m == 1 && truncationCharacter != (char)0)
                                    sb.Append(TruncationCharacter);
                                break;

                            case 'X':   // \Xdddd +ESC is a hex string in range ISO 10646 BMP (0000 - FFFF)
                                // 'X' plus an even number of hex digits gives an odd m, and every
                                // two digits become one character, so "\X0D0A\" yields '\r' then
                                // '\n'. A pair that is not hex discards what this sequence had
                                // added.
                                if ((m % 2) == 1)
                                {
                                    for (int n = i + 2; n < k; n += 2)
                                    {
                                        string v = message.Substring(n, 2);
                                        int val;
                                        if (!int.TryParse(v, System.Globalization.NumberStyles.HexNumber, null, out val))
                                        {
                                            sb.Length = initialLen;
                                            break;
                                        }
                                        sb.Append((char)val);
                                    }
                                }
                                break;

                            case 'U':
                            case 'V':
                            case 'W':
                                break;
                        }
                        // If nothing was appended, the code was unknown, malformed or one of U, V
                        // or W, or it was a letter code with m not 1. The whole sequence, with
                        // both escapes, is then kept, so "\Zab\" stays as it is.
                        if (initialLen == sb.Length)
                            sb.Append(message, i, k - i + 1);
                        // Decoding resumes after the closing escape, since the loop's i++ moves
                        // past it.
                        i = k;
                        continue;
                    }
                }
                // Raw control characters such as '\r' or '\n' are left out of the result.
                if (char.IsControl(c) && c != '\t')
                    continue;

                sb.Append(c);
            }
            return sb.ToString();
        }

        public string MSH_01
        {
            get { return field.ToString(); }
        }

        /// <summary>
        /// Builds and caches the MSH-2 text in component, repeat, escape, subcomponent order, with
        /// the truncation character appended when set; the standard set gives "^~\&amp;".
        /// </summary>
        public string MSH_02
        {
            get 
            {
                if (this.encodingHierarchy == null)
                {
                    var sb = new StringBuilder(4);
                    sb.Append(component);
                    sb.Append(repeat);
                    sb.Append(escape);
                    sb.Append(subcomponent);
                    if (truncationCharacter != 0)
                        sb.Append(truncationCharacter);
                    this.encodingHierarchy = sb.ToString();
                }
                return encodingHierarchy; 
            }
        }
        /// <summary>
        /// This is the cache for MSH_02; null means it is rebuilt on the next read, and the
        /// delimiter setters clear it.
        /// </summary>
        private string encodingHierarchy = null;
    }
}
