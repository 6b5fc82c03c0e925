/*
 * Converts System.Net.Mail message parts (alternate views, addresses, attachments, content types,
 * content dispositions and their parameter collections) into data-contract objects and back, and
 * provides helpers that escape and unescape C#-style string and char literals. Each Serializeable
 * class pairs a static Create with a Get or Set. Create copies a live mail object into private
 * data members and returns null for null input. Get or Set rebuilds or fills the mail object from
 * those members. Nested parts go through the Create and Get of their own wrapper, so an alternate
 * view drives its content type and linked resources, and an attachment drives its disposition and
 * content type. StringHelper does not depend on the mail classes and reads an escape table that
 * its static constructor builds once.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net.Mime;
using System.Runtime.Serialization;

namespace Alrora.Core
{
    /// <summary>
    /// Holds a copy of an AlternateView's base URI, content ID, content bytes, content type and
    /// linked resources as data members; Create fills it from a view and Get builds a new view from
    /// it.
    /// </summary>
    [DataContract]
    internal class SerializeableAlternateView
    {
        /// <summary>
        /// Returns null for a null view. The source stream must support Position and Length, since
        /// it is rewound and sized before being copied.
        /// </summary>
        internal static SerializeableAlternateView Create(AlternateView x)
        {
            if (x == null)
                return null;

            var item = new SerializeableAlternateView();
            item.BaseUri = x.BaseUri;
            item.ContentId = x.ContentId;
            
            if (x.ContentStream != null)
            {
                // The buffer is sized to the whole stream length. The stream is rewound and read
                // until the buffer is full, so the whole content is copied.
                x.ContentStream.Position = 0;
                var buffer = new Byte[x.ContentStream.Length];
                int read = 0, n;
                // Read may return fewer bytes than asked for, so the loop advances the offset by
                // each count: a 10-byte stream read as 4, 4 and 2 bytes ends with read at 10,
                // while a Read returning 0 stops the loop early and leaves the rest of the buffer
                // zero.
                while (read < buffer.Length && (n = x.ContentStream.Read(buffer, read, buffer.Length - read)) > 0)
                    read += n;
                item.ContentStream = new MemoryStream(buffer);
            }

            // A null content type on the view is stored as null, because Create returns null for
            // null input.
            item.ContentType = SerializeableContentType.Create(x.ContentType);

            // Each linked resource gets its own wrapper, and Get converts them back in the same
            // order.
            foreach (var linkedResource in x.LinkedResources)
                item.LinkedResources.Add(
                    SerializeableLinkedResource.Create(linkedResource)
                );

            item.TransferEncoding = x.TransferEncoding;

            return item;
        }

        internal AlternateView Get()
        {
            // Get dereferences ContentType and LinkedResources, so the instance must come from
            // Create or from deserializing one that carried those members; after Create the stored
            // memory stream is positioned at its start.
            var item = new AlternateView(this.ContentStream);
            item.BaseUri = this.BaseUri;
            item.ContentId = this.ContentId;
            item.ContentType = this.ContentType.Get();

            foreach (var linkedResource in this.LinkedResources)
                item.LinkedResources.Add(
                    linkedResource.Get()
                );

            item.TransferEncoding = this.TransferEncoding;

            return item;
        }
        #region Variables

        [DataMember]
        private Uri BaseUri;
        [DataMember]
        private String ContentId;

        [DataMember]
        private Stream ContentStream;

        [DataMember]
        private SerializeableContentType ContentType;
        [DataMember]
        private List<SerializeableLinkedResource> LinkedResources = new List<SerializeableLinkedResource>();
        private System.Net.Mime.TransferEncoding TransferEncoding;
        
        #endregion
    }

    /// <summary>
    /// Copies the parts of a MailAddress into data members so it can be serialized and rebuilt.
    /// </summary>
    [DataContract]
    internal class SerializeableMailAddress
    {
        internal static SerializeableMailAddress Create(MailAddress x)
        {
            if (x == null)
                return null;

            var item = new SerializeableMailAddress();
            item.User = x.User;
            item.Host = x.Host;
            item.Address = x.Address;
            item.DisplayName = x.DisplayName;

            return item;
        }

        internal MailAddress Get()
        {
            // The MailAddress constructor parses Address again, with the display name given
            // separately.
            return new MailAddress(Address, DisplayName);
        }

        #region Variables
        
        [DataMember]
        private String User;
        [DataMember]
        private String Host;
        [DataMember]
        private String Address;
        [DataMember]
        private String DisplayName;
        #endregion
    }

    /// <summary>
    /// Copies a ContentDisposition's dates, disposition type, file name, inline flag, size and
    /// parameters.
    /// </summary>
    [DataContract]
    internal class SerializeableContentDisposition
    {
        internal static SerializeableContentDisposition Create(ContentDisposition x)
        {
            if (x == null)
                return null;

            var item = new SerializeableContentDisposition();
            item.CreationDate = x.CreationDate;
            item.DispositionType = x.DispositionType;
            item.FileName = x.FileName;
            item.Inline = x.Inline;
            item.ModificationDate = x.ModificationDate;
            item.Parameters = SerializeableCollection.Create(x.Parameters);
            item.ReadDate = x.ReadDate;
            item.Size = x.Size;

            return item;
        }

        /// <summary>
        /// Writes the stored values onto an existing disposition instead of returning a new one,
        /// because Attachment exposes its ContentDisposition only as a read-only property;
        /// SerializeableAttachment.Get relies on this.
        /// </summary>
        internal void Set(ContentDisposition x)
        {
            x.CreationDate = CreationDate;
            x.DispositionType = DispositionType;
            x.FileName = FileName;
            x.Inline = Inline;
            x.ModificationDate = ModificationDate;

            // Parameters goes through the StringDictionary overload of Set, which overwrites keys
            // the disposition already holds, such as those the assignments above may have added,
            // rather than throwing on a duplicate.
            Parameters.Set(x.Parameters);
            x.ReadDate = ReadDate;
            x.Size = Size;
        }

        #region Variables
        
        [DataMember]
        private DateTime CreationDate;
        [DataMember]
        private String DispositionType;
        [DataMember]
        private String FileName;
        [DataMember]
        private Boolean Inline;

        [DataMember]
        private DateTime ModificationDate;
        [DataMember]
        private SerializeableCollection Parameters;
        [DataMember]
        private DateTime ReadDate;
        [DataMember]
        private Int64 Size;
        #endregion
    }

        

    [DataContract]
    internal class SerializeableContentType
    {
        #region Methods

        /// <summary>
        /// Returns null for null input; otherwise copies boundary, charset, media type, name and
        /// the full parameter set.
        /// </summary>
        internal static SerializeableContentType Create(ContentType x)
        {
            if (x == null)
                return null;

            var item = new SerializeableContentType();
            item.Boundary = x.Boundary;
            item.CharSet = x.CharSet;
            item.MediaType = x.MediaType;
            item.Name = x.Name;
            item.Parameters = SerializeableCollection.Create(x.Parameters);
            
            return item;
        }

        internal ContentType Get()
        {
            // The parameterless ContentType starts with a default media type, which the following
            // lines replace.
            var content = new ContentType();
            content.Boundary = Boundary;
            content.CharSet = CharSet;
            content.MediaType = MediaType;
            content.Name = Name;
            // Parameters is applied last through the overwrite-or-add overload, so keys also set
            // through Boundary, CharSet or Name above are replaced with the stored values instead
            // of causing a duplicate-key error.
            Parameters.Set(content.Parameters);

            return content;
        }

        #endregion

        #region Variables

        [DataMember]
        private String Boundary;
        [DataMember]
        private String CharSet;
        [DataMember]
        private String MediaType;
        [DataMember]
        private String Name;
        [DataMember]
        private SerializeableCollection Parameters;
        #endregion
    }

    /// <summary>
    /// Copies an Attachment's content ID, disposition, content bytes, content type, name and
    /// encodings; Get rebuilds a new Attachment from them.
    /// </summary>
    [DataContract]
    internal class SerializeableAttachment
    {
        internal static SerializeableAttachment Create(Attachment x)
        {
            if (x == null)
                return null;

            var item = new SerializeableAttachment();
            item.ContentId = x.ContentId;
            item.ContentDisposition = SerializeableContentDisposition.Create(x.ContentDisposition);
            
            if (x.ContentStream != null)
            {
                // Rewinding first means the whole content is captured even if the stream was read
                // before; afterwards the source stream is left at its end.
                x.ContentStream.Position = 0;
                var buffer = new Byte[x.ContentStream.Length];
                int read = 0, n;
                while (read < buffer.Length && (n = x.ContentStream.Read(buffer, read, buffer.Length - read)) > 0)
                    read += n;
                item.ContentStream = new MemoryStream(buffer);
            }

            item.ContentType = SerializeableContentType.Create(x.ContentType);
            item.Name = x.Name;
            item.TransferEncoding = x.TransferEncoding;
                        
            item.NameEncoding = x.NameEncoding;

            return item;
        }

        internal Attachment Get()
        {
            // The constructor takes the stored stream and name, and the following lines then
            // overwrite the values it sets, such as the content type.
            var attachment = new Attachment(ContentStream, Name);
            attachment.ContentId = ContentId;
            var d = ContentDisposition;
            // ContentDisposition and ContentType must be non-null here; Create supplies both
            // whenever the source attachment had them.
            d.Set(attachment.ContentDisposition);
            attachment.ContentType = ContentType.Get();
            attachment.Name = Name;

            attachment.TransferEncoding = TransferEncoding;
                        
            attachment.NameEncoding = NameEncoding;

            return attachment;
        }

        #region Variables

        [DataMember]
        private String ContentId;
        [DataMember]
        private SerializeableContentDisposition ContentDisposition;

        [DataMember]
        private SerializeableContentType ContentType;
        [DataMember]
        private Stream ContentStream = null;
        [DataMember]
        private TransferEncoding TransferEncoding;
        [DataMember]
        private String Name;
        private Encoding NameEncoding;
        #endregion
    }

    /// <summary>
    /// Flattens a StringDictionary or a NameValueCollection into one string-to-string dictionary,
    /// and copies it back into either kind.
    /// </summary>
    [DataContract]
    internal class SerializeableCollection
    {
        /// <summary>
        /// StringDictionary hands out its keys in lowercase, so the stored keys are lowercase as
        /// well; a null dictionary yields null.
        /// </summary>
        internal static SerializeableCollection Create(StringDictionary specialized)
        {
            if (specialized == null)
                return null;

            SerializeableCollection item = new Alrora.Core.SerializeableCollection();
            foreach (var key in specialized.Keys)
                item.Collection.Add((String)key, specialized[(String)key]);
            return item;
        }

        /// <summary>
        /// For a key with several values, the NameValueCollection indexer returns them joined with
        /// commas, so each key maps to one combined string: values a and b under key k are stored
        /// as k mapped to a,b.
        /// </summary>
        internal static SerializeableCollection Create(NameValueCollection specialized)
        {
            if (specialized == null)
                return null;

            SerializeableCollection item = new Alrora.Core.SerializeableCollection();
            foreach (var key in specialized.Keys)
                item.Collection.Add((String)key, specialized[(String)key]);
            return item;
        }

        /// <summary>
        /// Uses Add, so values are appended to any already present under the same key rather than
        /// replacing them.
        /// </summary>
        internal void Set(NameValueCollection specialized)
        {
            foreach (var item in Collection.Keys)
                specialized.Add(item, Collection[item]);
        }

        /// <summary>
        /// StringDictionary.Add throws on an existing key, so a present key is overwritten through
        /// the indexer and only new keys are added.
        /// </summary>
        internal void Set(StringDictionary specialized)
        {
            foreach (var item in Collection.Keys)
                if (specialized.ContainsKey(item))
                    specialized[item] = Collection[item];
                else
                    specialized.Add(item, Collection[item]);
        }   

        #region Variables

        [DataMember]
        private System.Collections.Generic.Dictionary<string, string> Collection = new System.Collections.Generic.Dictionary<string, string>();
        #endregion
    }
    /// <summary>
    /// Escapes strings and characters into C# literal text and parses regular and verbatim C#
    /// literal text back into values. StringLiteral and the parsing methods work on the text
    /// between the quotes, while CharLiteral adds the single quotes itself.
    /// </summary>
    public static class StringHelper
    {
        #region Methods
        /// <summary>
        /// The character class matches bell, backspace, form feed, newline, carriage return, tab,
        /// vertical tab, backslash and double quote; inside a character class the regex \b means
        /// backspace, not a word boundary.
        /// </summary>
        private const String encodeRegEx = "[\\a\\b\\f\\n\\r\\t\\v\\\\\"]";
        /// <summary>
        /// Maps each special character, held as a one-character string, to its two-character
        /// escape; the static constructor builds it once and it is only read afterwards.
        /// </summary>
        private static readonly IDictionary<String, String> replaceDictionary;
        static StringHelper()
        {
            replaceDictionary = new Dictionary<String, String>();
            replaceDictionary.Add("\a", "\\a");
            replaceDictionary.Add("\b", "\\b");
            replaceDictionary.Add("\f", "\\f");
            replaceDictionary.Add("\n", "\\n");
            replaceDictionary.Add("\r", "\\r");
            replaceDictionary.Add("\t", "\\t");
            replaceDictionary.Add("\v", "\\v");
            replaceDictionary.Add("\\", "\\\\");
            replaceDictionary.Add("\0", "\\0");
            replaceDictionary.Add("\"", "\\\"");
        }
        /// <summary>
        /// Regex.Replace calls this for each match, and a match is always a single character
        /// because the pattern is one character class.
        /// </summary>
        private static String ConvertCharacter(System.Text.RegularExpressions.Match match)
        {
            var str = match.ToString();

            if (replaceDictionary.ContainsKey(str))
                return replaceDictionary[str];

            // Every char that matches the regEx has a representation in the dictionary.
            throw new System.NotSupportedException();
        }
        /// <summary>
        /// Null or empty input is returned as is. For example, a value holding a newline followed
        /// by a double quote becomes the four characters backslash, n, backslash, quote.
        /// </summary>
        public static string StringLiteral(String value)
        {
            if (!String.IsNullOrEmpty(value))
            {
                // Replace each matched character with its C# escape sequence.
                return System.Text.RegularExpressions.Regex.Replace(value,
                   encodeRegEx,
                     new System.Text.RegularExpressions.MatchEvaluator(StringHelper.ConvertCharacter));
            }

            return value;
        }
        public static string CharLiteral(Char c)
        {
            // Wraps the character in single quotes and escapes only an apostrophe, so an
            // apostrophe gives the text '\'' and the letter a gives 'a'.
            return c == '\'' ? @"'\''" : string.Format("'{0}'", c);
        }

        /// <summary>
        /// Gets the string value represented by the C#-style string literal in <paramref name="source"/>
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static String StringFromCSharpLiteral(String source)
        {
            if (String.IsNullOrEmpty(source))
                return source;

            // IndexOf returns -1 when there is no backslash, which is the only value below zero,
            // so text without escapes is returned unchanged without building a copy.
            var iSlashPos = source.IndexOf('\\');
            var iLastPos = 0;
            if (iSlashPos < iLastPos)
                return source;      // Nothing to be translated

            // Walks the text once: a backslash consumes the escape characters after it and the
            // decoded char replaces them, while every other character, quotes included, is copied
            // as is.
            StringBuilder s = new StringBuilder(source.Length);

            for (int i = 0; i < source.Length; ++i)
            {
                char c = source[i];
                if (c == '\\')
                {
                    // Moves onto the escape letter; a backslash at the very end has nothing after
                    // it and is rejected.
                    ++i;
                    if (i >= source.Length)
                        throw new System.ArgumentException("Missing escape sequence");

                    switch (source[i])
                    {
                        case '\'':
                            c = '\'';
                            break;
                        case '\"':
                            c = '\"';
                            break;
                        case '\\':
                            c = '\\';
                            break;
                        case '0':
                            c = '\0';
                            break;
                        case 'a':
                            c = '\a';
                            break;
                        case 'b':
                            c = '\b';
                            break;
                        case 'f':
                            c = '\f';
                            break;
                        case 'n':
                            c = '\n';
                            break;
                        case 'r':
                            c = '\r';
                            break;
                        case 't':
                            c = '\t';
                            break;
                        case 'v':
                            c = '\v';
                            break;
                        // \x takes one to four hex digits; the nested checks stop at the first
                        // non-hex character or at the end of the text, leaving i one past the last
                        // digit taken.
                        case 'x':
                            {
                                var charValue = new StringBuilder(10);
                                ++i;
                                if (i >= source.Length)
                                    throw new System.ArgumentException("Missing escape sequence");
                                c = source[i];
                                if (Char.IsDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))
                                {
                                    charValue.Append(c);
                                    ++i;
                                    if (i < source.Length)
                                    {
                                        c = source[i];
                                        if (Char.IsDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))
                                        {
                                            charValue.Append(c);
                                            ++i;
                                            if (i < source.Length)
                                            {
                                                c = source[i];
                                                if (Char.IsDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))
                                                {
                                                    charValue.Append(c);
                                                    ++i;
                                                    if (i < source.Length)
                                                    {
                                                        c = source[i];
                                                        if (Char.IsDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))
                                                        {
                                                            charValue.Append(c);
                                                            ++i;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // We put one character back.
                                c = (char)System.Int32.Parse(charValue.ToString(), System.Globalization.NumberStyles.HexNumber);
                                // Trace for \x41z: the digits 4 and 1 are taken, i stops on z, the
                                // parsed value 0x41 becomes A, and stepping i back lets the loop's
                                // ++i land on z so z is copied next.
                                --i;
                            }
                            break;
                        case 'u':
                            i++;
                            if (i + 3 >= source.Length)
                                throw new System.ArgumentException("Unrecognized escape sequence");
                            try
                            {
                                var codeValue = System.UInt32.Parse(source.Substring(i, 4), System.Globalization.NumberStyles.HexNumber);
                                c = (char)codeValue;
                                i += 3;
                                break;
                            }
                            catch (System.SystemException)
                            {
                                throw new System.ArgumentException("Unrecognized escape sequence");
                            }
                        case 'U':
                            // Eight hex digits are required, but a char holds only 16 bits, so
                            // values above 0xFFFF are rejected: \U00000041 yields A, while
                            // \U00010000 throws.
                            i++;
                            if (i + 7 >= source.Length)
                                throw new System.ArgumentException("Unrecognized escape sequence");
                            try
                            {
                                var codeValue = System.UInt32.Parse(source.Substring(i, 8), System.Globalization.NumberStyles.HexNumber);
                                if (codeValue > 0xFFFF)
                                    throw new System.ArgumentException("Unrecognized escape sequence");
                                c = (char)codeValue;
                                i += 7;
                                break;
                            }
                            catch (System.SystemException)
                            {
                                throw new System.ArgumentException("Unrecognized escape sequence");
                            }
                        // Any other character after a backslash is rejected, so the accepted
                        // escapes are exactly the cases listed above.
                        default:
                            throw new System.ArgumentException("Unrecognized escape sequence");
                    }
                }

                // Fell through and found a valid conversion.
                s.Append(c);
            }

            return s.ToString();
        }

        /// <summary>
        /// Gets the string value represented by the C#-style string verbatim-literal in <paramref name="source"/>
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        /// <remarks>
        /// Verbatim literals cannot represent literal newline characters.
        /// They can only represent the double-quote escape sequence.
        /// </remarks>
        public static string StringFromVerbatimLiteral(string source)
        {
            // source must not be null, since its Length is read at once. Each double quote must be
            // followed by a second one, so the text a""b yields a"b, while a lone or trailing
            // quote throws.
            StringBuilder s = new StringBuilder(source.Length);

            for (int i = 0; i < source.Length; ++i)
            {
                char c = source[i];
                if (c == '\"')
                {
                    i++;
                    if (i >= source.Length)
                        throw new System.ArgumentException("Missing escape sequence");
                    if (source[i] != '\"')
                        throw new System.ArgumentException("Unrecognized escape sequence");
                    c = '\"';
                }

                // Fell through and found a valid conversion.
                s.Append(c);
            }

            return s.ToString();
        }

        /// <summary>
        /// Gets the character value represented by the C#-style string literal in <paramref name="source"/>
        /// </summary>
        /// <remarks>
        /// <paramref name="source"/> should be the character represented as a C# string.
        /// </remarks>
        /// <returns></returns>
        public static char CharFromCSharpLiteral(string source)
        {
            // Decodes through StringFromCSharpLiteral and requires exactly one resulting char, so
            // n and \n are accepted but an empty string or ab throws.
            var s = StringFromCSharpLiteral(source);
            if (s.Length != 1)
                throw new System.ArgumentException("Invalid char literal");

            return s[0];
        }

        #endregion
    }
}
