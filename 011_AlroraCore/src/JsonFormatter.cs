/*
 * Re-indents JSON text in a single pass over its characters, tracking nesting depth and whether
 * the scan is inside a string literal. Outside strings, opening brackets and commas start a new
 * line at the current depth (two spaces per level), and closing brackets move back a level onto
 * their own line. Colons gain a trailing space. Input newlines are dropped everywhere. When
 * maxFieldLength is positive, long runs of ordinary characters are cut with a marker, and
 * wasTruncated reports that.
 */
using System;
using System.Linq;
using System.Text;

namespace Alrora.Core
{
    /// <summary>
    /// Method of formatting JSON strings for human readability.
    /// </summary>
    public class JsonFormatter
    {
        private const string TAB = "  ";

        public static string FormatJson(string str, out bool wasTruncated, int maxFieldLength = 0)
        {
            wasTruncated = false;

            // Null or empty input yields an empty string, with wasTruncated left false.
            if (string.IsNullOrEmpty(str))
                return string.Empty;
            
            var indent = 0;
            bool quoted = false;
            var sb = new StringBuilder();

            // Counts ordinary characters, spaces included, since the last bracket, quote, comma or
            // colon.
            int runOffCount = 0;

            for (int i = 0; i < str.Length; i++) 
            {
                var ch = str[i];

                switch (ch)
                {
                    // This drops newlines even inside strings, while '\r' falls through and is
                    // copied.
                    case '\n':
                        break;
                    case '{':
                    case '[':
                        sb.Append(ch);
                        if (!quoted)
                        {
                            sb.AppendLine();
                            // The pre-increment puts the content one level deeper. At depth 0, "{"
                            // is followed by a newline and one TAB.
                            Enumerable.Range(0, ++indent).ForEach(item => sb.Append(TAB));
                        }

                        runOffCount = 0;

                        break;
                    case '}':
                    case ']':
                        if (!quoted)
                        {
                            sb.AppendLine();
                            // An unbalanced closing bracket leaves indent at zero rather than
                            // taking it below zero.
                            indent = Math.Max(0, indent - 1);
                            Enumerable.Range(0, indent).ForEach(item => sb.Append(TAB));
                        }
                        sb.Append(ch);
                        runOffCount = 0;
                        break;
                    case '"':
                        sb.Append(ch);
                        bool escaped = false;
                        int index = i;
                        // Counts the backslashes just before the quote, where an odd count means
                        // it is escaped. With \" one backslash leaves the string open. With \\"
                        // two backslashes close it.
                        while (index > 0 && str[--index] == '\\')
                            escaped = !escaped;
                        if (!escaped)
                            quoted = !quoted;

                        runOffCount = 0;

                        break;
                    case ',':
                        sb.Append(ch);
                        if (!quoted)
                        {
                            sb.AppendLine();
                            Enumerable.Range(0, indent).ForEach(item => sb.Append(TAB));
                        }

                        runOffCount = 0;

                        break;
                    case ':':
                        sb.Append(ch);
                        if (!quoted)
                            sb.Append(" ");

                        runOffCount = 0;

                        break;
                    default:

                        if (maxFieldLength > 0)
                        {
                            // With maxFieldLength 3 and the value abcdef, a and b are copied. On c
                            // the count reaches 3, so the marker is appended and c is skipped, and
                            // d, e and f are skipped too, giving ab<truncated>....
                            if (++runOffCount == maxFieldLength)
                            {
                                sb.Append("<truncated>...");
                                wasTruncated = true;
                            }
                            // Every later character is dropped until a structural character resets
                            // the count.
                            if (runOffCount >= maxFieldLength)
                                break;

                            sb.Append(ch);
                        }
                        else
                            sb.Append(ch);

                        break;
                }
            }

            return sb.ToString();
        }
    }
}
