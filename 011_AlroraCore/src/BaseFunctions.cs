using Alrora.Core.HL7;
using System;
using System.Collections.Generic;
using System.Linq;

// For consistency with other languages, let's name types uppercase.
// ReSharper disable InconsistentNaming

namespace Alrora.Core
{
    /// <summary>
    /// Provides base function capabilities that may be useful when developing any kind of solution using Alrora.
    /// This class only provides a very limited set of operations but can be expanded by derived types.
    /// </summary>
    public class HL7BaseFunctions
    {
        /// <summary>
        /// Holds the script context; every operation reads the message from its MessageContext on
        /// each call, never caching it.
        /// </summary>
        private readonly SnippetBase _snippetBase;
        /// <summary>
        /// The last segment repeat visited by SetVal, CopyPath or MapTable. A later GetVal with an
        /// unspecified segment repeat resolves to it, and 0 means none yet, read as 1.
        /// </summary>
        private int _currentSegmentIndex;
        /// <summary>
        /// The last field repeat visited, used the same way as the segment index for paths with an
        /// unspecified field repeat.
        /// </summary>
        private int _currentFieldRepeatIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="HL7BaseFunctions"/> class.
        /// </summary>
        /// <param name="snippetBase">The snippet base.</param>
        public HL7BaseFunctions(SnippetBase snippetBase)
        {
            _snippetBase = snippetBase;
        }

        /// <summary>
        /// Gets or sets the current segment index.
        /// </summary>
        /// <value>The current segment index.</value>
        /// <remarks>
        /// This property has limited uses, as it is in most cases used often internally.
        /// It is not recommended to set this property explicitly.
        /// </remarks>
        public int InternalCurrentSegmentIndex
        {
            get { return _currentSegmentIndex; }
            set { _currentSegmentIndex = value; }
        }

        /// <summary>
        /// Gets or sets the index of the current field repeat.
        /// </summary>
        /// <value>The index of the current field repeat.</value>
        /// <remarks>
        /// This property has limited uses, as it is in most cases used often internally.
        /// It is not recommended to set this property explicitly.
        /// </remarks>
        public int InternalCurrentFieldRepeatIndex
        {
            get { return _currentFieldRepeatIndex; }
            set { _currentFieldRepeatIndex = value; }
        }

        /// <summary>
        /// Removes the segments.
        /// </summary>
        /// <param name="segments">The segments.</param>
        public void RemoveSegments(params string[] segments)
        {
            // All segment edits return silently when the context is not an HL7 message, while
            // value writes throw instead.
            var message = _snippetBase.MessageContext.GetAsHL7Message();

            if (message == null)
            {
                return;
            }

            // Names match ordinally ignoring case, so "pid" removes PID. With no arguments nothing
            // is removed.
            message.Segments.Remove(x => segments.Any(s => string.Compare(s, x.SegmentName, StringComparison.OrdinalIgnoreCase) == 0));
        }

        /// <summary>
        /// Removes the zsegments.
        /// </summary>
        public void RemoveZSegments()
        {
            var message = _snippetBase.MessageContext.GetAsHL7Message();

            if (message == null)
            {
                return;
            }

            // Only names starting with an uppercase Z are removed; "zpi" stays.
            message.Segments.Remove(x => x.SegmentName.StartsWith("Z"));
        }

        /// <summary>
        /// Keeps the given segments, removing all those that are not contained in the segments argument.
        /// </summary>
        /// <param name="segments">The segments.</param>
        public void IncludeSegments(params string[] segments)
        {
            var message = _snippetBase.MessageContext.GetAsHL7Message();

            if (message == null)
            {
                return;
            }

            // Every segment whose name is not listed is removed, so calling with no arguments
            // empties the message.
            message.Segments.Remove(x => !segments.Any(s => string.Compare(s, x.SegmentName, StringComparison.OrdinalIgnoreCase) == 0));
        }

        /// <summary>
        /// Appends the given segment to the datamodel.
        /// </summary>
        /// <param name="segment">The segment.</param>
        public void AppendSegment(string segment)
        {
            var message = _snippetBase.MessageContext.GetAsHL7Message();

            if (message == null)
            {
                return;
            }

            message.Segments.Append(segment);
        }

        /// <summary>
        /// Determines whether the value at the specified path is empty.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        /// <c>true</c> if the specified path is empty; otherwise, <c>false</c>.
        /// </returns>
        public bool IsEmpty(string path)
        {
            // Whitespace-only values count as empty, as do positions that do not exist, since
            // GetVal turns those into "".
            return string.IsNullOrWhiteSpace(GetVal(path));
        }

        /// <summary>
        /// Gets the specified value at the path.
        /// An empty string will be returned if not found.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The specified value.</returns>
        public string GetVal(string path)
        {
            var hl7Path = new HL7Path(path);

            // -1 means the path gave no segment repeat; it then takes the index last visited by a
            // write, or 1 when none was recorded.
            if (hl7Path.SegmentRepeat == -1)
                hl7Path.SegmentRepeat = _currentSegmentIndex == 0 ? 1 : _currentSegmentIndex;

            // Same defaulting for the field repeat; 0 is treated as "not set" and becomes 1.
            if (hl7Path.Repeat == -1)
                hl7Path.Repeat = _currentFieldRepeatIndex == 0 ? 1 : _currentFieldRepeatIndex;

            return _snippetBase.MessageContext.GetAsHL7Message()[hl7Path] ?? "";
        }

        /// <summary>
        /// Gets the specified value at the path.
        /// An empty string will be returned if not found.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The specified value.</returns>
        public string GetVal(HL7Path path)
        {
            // This overload fills the unset repeats on the caller's HL7Path object itself, so the
            // path keeps the resolved indices afterwards.
            if (path.SegmentRepeat == -1)
                path.SegmentRepeat = _currentSegmentIndex == 0 ? 1 : _currentSegmentIndex;

            if (path.Repeat == -1)
                path.Repeat = _currentFieldRepeatIndex == 0 ? 1 : _currentFieldRepeatIndex;

            return _snippetBase.MessageContext.GetAsHL7Message()[path] ?? "";
        }

        /// <summary>
        /// Sets the value at a specific path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="value">The value.</param>
        public void SetVal(string path, string value)
        {
            var message = _snippetBase.MessageContext.GetAsHL7Message();

            if (message == null)
            {
                throw new Exception("Not an HL7 message");
            }

            // A path without explicit repeats expands to every segment and field repeat present,
            // so one call can write many positions.
            foreach (var hl7Path in GetPathVariations(new HL7Path(path), message))
            {
                // The current indices follow each visited position, leaving them at the last one
                // once the loop ends.
                _currentSegmentIndex = hl7Path.SegmentRepeat;
                _currentFieldRepeatIndex = hl7Path.Repeat;

                // Only positions that already hold a value are overwritten; missing ones are
                // skipped rather than created.
                if (message[hl7Path] == null)
                    continue;

                message[hl7Path] = value;
            }
        }

        /// <summary>
        /// Sets the value at a specific path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="value">The value.</param>
        public void SetVal(HL7Path path, string value)
        {
            var message = _snippetBase.MessageContext.GetAsHL7Message();

            if (message == null)
            {
                throw new Exception("Not an HL7 message");
            }

            foreach (var hl7Path in GetPathVariations(path, message))
            {
                _currentSegmentIndex = hl7Path.SegmentRepeat;
                _currentFieldRepeatIndex = hl7Path.Repeat;

                if (message[hl7Path] == null)
                    continue;

                message[hl7Path] = value;
            }
        }

        /// <summary>
        /// Copies the data in the fromPath to the toPath.
        /// </summary>
        /// <param name="fromPath">From path.</param>
        /// <param name="toPath">To path.</param>
        public void CopyPath(string fromPath, string toPath)
        {
            var message = _snippetBase.MessageContext.GetAsHL7Message();

            if (message == null)
            {
                throw new Exception("Not an HL7 message");
            }

            foreach (var fromHl7Path in GetPathVariations(new HL7Path(fromPath), message))
            {
                _currentSegmentIndex = fromHl7Path.SegmentRepeat;
                _currentFieldRepeatIndex = fromHl7Path.Repeat;

                // The target takes the source's segment and field repeat, so any repeats given in
                // toPath are replaced. With three OBX segments, OBX-5 is copied into OBX-6 of the
                // same segment each time.
                var toHl7Path = new HL7Path(toPath);
                toHl7Path.SegmentRepeat = fromHl7Path.SegmentRepeat;
                toHl7Path.Repeat = fromHl7Path.Repeat;

                // Unlike SetVal, there is no null check here, so the target is assigned whatever
                // the source indexer returns, including null.
                message[toHl7Path] = message[fromHl7Path];
            }
        }

        /// <summary>
        /// Swaps the data in the given paths.
        /// </summary>
        /// <param name="firstPath">The first path.</param>
        /// <param name="secondPath">The second path.</param>
        public void SwapPaths(string firstPath, string secondPath)
        {
            var message = _snippetBase.MessageContext.GetAsHL7Message();

            if (message == null)
            {
                throw new Exception("Not an HL7 message");
            }

            // Both values are read before either write; writing first would copy one value into
            // both paths. The paths are used exactly as given, without expanding repeats.
            var firstValue = message[firstPath];
            var secondValue = message[secondPath];

            message[firstPath] = secondValue;
            message[secondPath] = firstValue;
        }

        /// <summary>
        /// Maps the value at a specific path using the given map table.
        /// </summary>
        /// <param name="fromPath">From path.</param>
        /// <param name="toPath">To path.</param>
        /// <param name="table">The table.</param>
        public void MapTable(string fromPath, string toPath, MapTable table)
        {
            var message = _snippetBase.MessageContext.GetAsHL7Message();

            if (message == null)
            {
                throw new Exception("Not an HL7 message");
            }

            foreach (var fromHl7Path in GetPathVariations(new HL7Path(fromPath), message))
            {
                // Missing sources are skipped before the current indices are updated, so they
                // never become the current position.
                if (message[fromHl7Path] == null)
                    continue;

                _currentSegmentIndex = fromHl7Path.SegmentRepeat;
                _currentFieldRepeatIndex = fromHl7Path.Repeat;

                var toHl7Path = new HL7Path(toPath);
                toHl7Path.SegmentRepeat = fromHl7Path.SegmentRepeat;
                toHl7Path.Repeat = fromHl7Path.Repeat;

                message[toHl7Path] = _snippetBase.MapTable(message[fromHl7Path], table, false);
            }
        }
        /// <summary>
        /// Determines whether or not the value at the given path is definied in the given <see cref="InTable"/>.
        /// </summary>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="table">The table.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> [is case sensitive].</param>
        /// <returns></returns>
        public bool InTable(string sourcePath, InTable table, bool isCaseSensitive = false)
        {
            return _snippetBase.InTable(GetVal(sourcePath), table, isCaseSensitive);
        }

        private IEnumerable<HL7Path> GetPathVariations(HL7Path path, HL7Message message)
        {
            var firstSegmentIndex = path.SegmentRepeat == -1 ? 1 : path.SegmentRepeat;
            // -1 expands to all repeats: with 3 OBX segments, OBX with repeat -1 yields segment
            // repeats 1 to 3.
            var lastSegmentIndex = path.SegmentRepeat == -1 ? message.Segments.GetCount(path.Segment) : path.SegmentRepeat;

            for (var segmentIndex = firstSegmentIndex; segmentIndex <= lastSegmentIndex; segmentIndex++)
            {
                var firstFieldRepeatIndex = path.Repeat == -1 ? 1 : path.Repeat;
                // The field repeat count is recomputed for each segment pass, and the sequence is
                // lazy, so counts are read as the caller iterates and writes.
                var lastFieldRepeatIndex = path.Repeat == -1
                    ? message.Segments.GetFieldRepeatCount(new HL7Path(path.Segment, segmentIndex, path.Field, path.Repeat, path.Component, path.Subcomponent))
                    : path.Repeat;

                for (var fieldRepeatIndex = firstFieldRepeatIndex; fieldRepeatIndex <= lastFieldRepeatIndex; fieldRepeatIndex++)
                {
                    yield return new HL7Path(path.Segment, segmentIndex, path.Field, fieldRepeatIndex, path.Component,
                        path.Subcomponent);
                }
            }
        }
    }

    /// <summary>
    /// InTable based functions.
    /// </summary>
    public static class InTables
    {
        /// <summary>
        /// Gets the name of the *IN* table.
        /// </summary>
        /// <value>The name of the table.</value>
        public static InTable InTableName { get { return null; } }
    }
}
