/*
 * Checks one condition against an HL7 message and, when highlighting is on, records the character
 * spans that met it. SetMessage loads the text into the shared parser, clears the markers and sets
 * the highlight flag, so it must run before Query. Markers from later Query calls pile up until
 * the next SetMessage. The public Query tests each value the parser yields for a path and stops at
 * the first match. The private Query does substring or regex search inside one text, adding
 * markers shifted by that text's offset in the message.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Alrora.Core.HL7
{
    internal class HL7MessageQuery
    {
        /// <summary>
        /// Holds the current message text; SeekValues on it supplies the values and start offsets
        /// that Query tests.
        /// </summary>
        private readonly HL7Parser _parser = new HL7Parser();
        private bool _highlight = false;
        /// <summary>
        /// Filled by both Query overloads and cleared only by SetMessage.
        /// </summary>
        private readonly List<MarkerInfo> _markers = new List<MarkerInfo>();

        /// <summary>
        /// Hands out the markers one at a time without exposing the list itself.
        /// </summary>
        public IEnumerable<MarkerInfo> Markers
        {
            get
            {
                foreach (MarkerInfo info in _markers)
                {
                    yield return info;
                }
            }
        }

        public HL7MessageQuery()
        {
        }

        public void SetMessage(string message, bool highlight)
        {
            _parser.Message = message;
            _markers.Clear();
            _highlight = highlight;
        }

        /// <summary>
        /// Returns true if a value at path satisfies op. When rx is not null it replaces value as
        /// the pattern for EQUAL, NOT_EQUAL, LIKE and NOT_LIKE. An empty path throws
        /// ArgumentException, and an unknown op throws a plain Exception.
        /// </summary>
        public bool Query(HL7Path path, QueryOperation op, string value, Regex rx, bool ignoreCase)
        {
            if (path.IsEmpty())
            {
                throw new ArgumentException("Invalid HL7 Path");
            }

            // The whole-message path skips seeking and searches the full text from offset 0, so
            // its markers are already absolute positions.
            if (path == HL7Path.MessagePath)
            {
                switch (op)
                {
                    case QueryOperation.EQUAL:
                    case QueryOperation.LIKE:
                        return Query(_parser.Message, 0, value, rx, ignoreCase);

                    case QueryOperation.NOT_EQUAL:
                    case QueryOperation.NOT_LIKE:
                        return !Query(_parser.Message, 0, value, rx, ignoreCase);

                    case QueryOperation.NULL:
                        // message is never null
                        return false;

                    case QueryOperation.NOT_NULL:
                        // message is not null
                        return true;
                }
                // Comparison and length operations have no meaning for the whole message, so they
                // yield false.
                return false;
            }

            bool matched = false;
            bool markWholeValue = false;
            // matched is overwritten on each value; if the parser yields no values at all, the
            // method returns false.
            foreach (SeekInfo si in _parser.SeekValues(path))
            {
                switch (op)
                {
                    case QueryOperation.NULL:
                        markWholeValue = _highlight;
                        // For a segment path, NULL means the segment is absent. For a field path
                        // it means an empty value in a segment that exists, so a missing segment
                        // does not count as null: PID-5 with no PID segment gives SegmentNotFound
                        // and matched is false.
                        matched = si.Path.IsSegmentPath ? si.SeekResult == SeekResult.SegmentNotFound : String.IsNullOrEmpty(si.Value) && si.SeekResult != SeekResult.SegmentNotFound;
                        break;

                    case QueryOperation.NOT_NULL:
                        markWholeValue = _highlight;
                        // NOT_NULL on a segment path requires SeekResult.Found; on a field path
                        // any non-empty value counts.
                        matched = si.Path.IsSegmentPath ? si.SeekResult == SeekResult.Found : !String.IsNullOrEmpty(si.Value);
                        break;

                    case QueryOperation.EQUAL:
                        if (rx == null)
                        {
                            markWholeValue = _highlight;
                            // String.Compare orders null before any string, so a null value equals
                            // only a null operand.
                            matched = String.Compare(si.Value, value, ignoreCase) == 0;
                        }
                        else
                        {
                            // This path adds its own markers inside the helper, so markWholeValue stays false
                            // to avoid adding a second span.
                            matched = Query(si.Value, si.StartOffset, value, rx, ignoreCase);
                        }
                        break;

                    case QueryOperation.NOT_EQUAL:
                        if (rx == null)
                        {
                            markWholeValue = _highlight;
                            matched = String.Compare(si.Value, value, ignoreCase) != 0;
                        }
                        else
                        {
                            matched = !Query(si.Value, si.StartOffset, value, rx, ignoreCase);
                        }
                        break;

                    // Without rx this is a substring search; the helper adds its own markers, so
                    // markWholeValue stays false.
                    case QueryOperation.LIKE:
                        matched = Query(si.Value, si.StartOffset, value, rx, ignoreCase);
                        break;

                    case QueryOperation.NOT_LIKE:
                        matched = !Query(si.Value, si.StartOffset, value, rx, ignoreCase);
                        break;

                    case QueryOperation.LESS_THAN:
                        // String.Compare with a bool is a culture-aware text comparison, not a
                        // numeric one: "10" sorts before "9".
                        matched = String.Compare(si.Value, value, ignoreCase) < 0;
                        break;

                    case QueryOperation.GREATER_THAN:
                        matched = String.Compare(si.Value, value, ignoreCase) > 0;
                        break;

                    case QueryOperation.LENGTH_EQUAL:
                        // Lengths are compared against value.Length, not a parsed number, and a
                        // null field counts as length 0: field "xyz" with value "abc" gives
                        // LENGTH_EQUAL true.
                        matched = si.Value == null ? value.Length == 0 : si.Value.Length == value.Length;
                        break;

                    case QueryOperation.LENGTH_GREATER_THAN:
                        matched = si.Value == null ? false : si.Value.Length > value.Length;
                        break;

                    case QueryOperation.LENGTH_LESS_THAN:
                        matched = si.Value == null ? true : si.Value.Length < value.Length;
                        break;

                    default:
                        throw new Exception(String.Format("Unknown QueryOperation type {0}", op));
                }

                // The first match ends the loop, so at most one whole-value marker is added per
                // call; if nothing matches, the last value leaves matched false.
                if (matched)
                {
                    if (markWholeValue)
                    {
                        // A null value is marked as a zero-length span at its start offset.
                        _markers.Add(new MarkerInfo(si.StartOffset, si.Value == null ? 0 : si.Value.Length));
                    }
                    break;
                }
            }
            return matched;
        }

        /// <summary>
        /// Searches text for value, or for rx when given. When highlighting, it marks each hit
        /// shifted by offset into message coordinates. Two empty inputs count as a match and get a
        /// zero-length marker, while exactly one empty input never matches.
        /// </summary>
        private bool Query(string text, int offset, string value, Regex rx, bool ignoreCase)
        {
            if (String.IsNullOrEmpty(text) && String.IsNullOrEmpty(value))
            {
                if (_highlight)
                {
                    _markers.Add(new MarkerInfo(offset, 0));
                }
                return true;
            }

            if (String.IsNullOrEmpty(text) || String.IsNullOrEmpty(value))
            {
                return false;
            }

            bool matched = false;
            if (rx == null)
            {
                if (_highlight)
                {
                    int i = -1;
                    // Each search restarts one character after the last hit, so overlapping hits
                    // are all marked: "aa" in "aaa" marks offsets 0 and 1.
                    while ((i = text.IndexOf(value, i + 1, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)) >= 0)
                    {
                        matched = true;
                        _markers.Add(new MarkerInfo(i + offset, value.Length));
                    }
                    return matched;
                }
                // Without highlighting only existence matters, so the first hit is enough.
                return text.IndexOf(value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
            }

            if (_highlight)
            {
                // Regex hits do not overlap; ignoreCase is not applied here, so case handling
                // depends on how rx was built.
                foreach (Match m in rx.Matches(text))
                {
                    matched = true;
                    _markers.Add(new MarkerInfo(m.Index + offset, m.Length));
                }
                return matched;
            }
            return rx.IsMatch(text);
        }
    }
}
